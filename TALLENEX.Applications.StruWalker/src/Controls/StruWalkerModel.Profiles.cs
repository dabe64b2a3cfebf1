using System.Collections.Generic;
using System.IO;
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls.Profiles;

namespace TALLENEX.Applications.StruWalker.Controls
{
	public partial class StruWalkerModel
	{
		private List<Profile> mProfiles = new List<Profile>();

		/// <summary>
		/// Keeps a cross-section with the model, once for each name.
		/// </summary>
		public void AddProfile(Profile profile)
		{
			if (!mProfiles.Any(kept => kept.Name == profile.Name))
			{
				mProfiles.Add(profile);
			}
		}

		partial void WriteProfiles(BinaryWriter writer)
		{
			// Each profile is written with its length, so that a reader can pass over a kind of
			// section it does not know.
			writer.Write(mProfiles.Count);
			foreach (Profile profile in mProfiles)
			{
				using (MemoryStream stream = new MemoryStream())
				{
					profile.Serialize(new BinaryWriter(stream));
					writer.Write((int)stream.Length);
					writer.Write(stream.ToArray());
				}
			}
		}

		partial void ReadProfiles(BinaryReader reader)
		{
			mProfiles.Clear();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				BinaryReader profileReader = new BinaryReader(new MemoryStream(reader.ReadBytes(reader.ReadInt32())));
				ReadProfile(profileReader);
			}
		}

		/// <summary>
		/// Reads one profile; a kind of section not known here is passed over.
		/// </summary>
		private void ReadProfile(BinaryReader reader)
		{
			Profile.ShapeEnum shape = (Profile.ShapeEnum)reader.ReadInt32();
			string name = reader.ReadString();
			switch (shape)
			{
				case Profile.ShapeEnum.I:
					IProfile iProfile = new IProfile(name);
					iProfile.Deserialize(reader);
					mProfiles.Add(iProfile);
					break;
				case Profile.ShapeEnum.U:
					UProfile uProfile = new UProfile(name);
					uProfile.Deserialize(reader);
					mProfiles.Add(uProfile);
					break;
				case Profile.ShapeEnum.T:
					TProfile tProfile = new TProfile(name);
					tProfile.Deserialize(reader);
					mProfiles.Add(tProfile);
					break;
				case Profile.ShapeEnum.CHS:
					CHSProfile chsProfile = new CHSProfile(name);
					chsProfile.Deserialize(reader);
					mProfiles.Add(chsProfile);
					break;
				case Profile.ShapeEnum.L:
					LProfile lProfile = new LProfile(name);
					lProfile.Deserialize(reader);
					mProfiles.Add(lProfile);
					break;
				case Profile.ShapeEnum.RHS:
					RHSProfile rhsProfile = new RHSProfile(name);
					rhsProfile.Deserialize(reader);
					mProfiles.Add(rhsProfile);
					break;
			}
		}
	}
}
