/*
 * Lets the model hold welds: while the element kinds are read, a Weld is made for each weld kind,
 * and the weld standard is stored as one int after the entities.
 */
using System.IO;
using TALLENEX.Applications.StruWalker.Controls.Welding;

namespace TALLENEX.Applications.StruWalker.Controls
{
	public partial class StruWalkerModel
	{
		/// <summary>
		/// The standard the model's welds are drawn and described to.
		/// </summary>
		public Weld.WeldStandard WeldStandard { get; set; }

		partial void CreateElement(Entity.ElementType type, ref Entity element)
		{
			if (type == Entity.ElementType.Weld)
			{
				element = new Weld(this);
			}
		}

		partial void WriteWeldData(BinaryWriter writer)
		{
			// ReadWeldData reads this int back at the same place in the stream, so the two must
			// stay in step.
			writer.Write((int)WeldStandard);
		}

		partial void ReadWeldData(BinaryReader reader)
		{
			WeldStandard = (Weld.WeldStandard)reader.ReadInt32();
		}
	}
}
