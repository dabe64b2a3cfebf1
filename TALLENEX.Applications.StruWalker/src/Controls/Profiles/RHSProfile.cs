namespace TALLENEX.Applications.StruWalker.Controls.Profiles
{
	/// <summary>
	/// A rectangular hollow section.
	/// </summary>
	public class RHSProfile : Profile
	{
		public RHSProfile(string name) : base(name) { }

		public double Height { get; set; }

		public double Width { get; set; }

		public double Thickness { get; set; }

		public double InnerFilletRadius { get; set; }

		public double OuterFilletRadius { get; set; }

		public override ShapeEnum Shape
		{
			get { return ShapeEnum.RHS; }
		}

		internal override void Serialize(System.IO.BinaryWriter writer)
		{
			base.Serialize(writer);
			writer.Write(Height);
			writer.Write(Width);
			writer.Write(Thickness);
			writer.Write(InnerFilletRadius);
			writer.Write(OuterFilletRadius);
		}

		/// <summary>
		/// Reads the fields this class adds, after the caller has read the base part.
		/// </summary>
		internal void Deserialize(System.IO.BinaryReader reader)
		{
			Height = reader.ReadDouble();
			Width = reader.ReadDouble();
			Thickness = reader.ReadDouble();
			InnerFilletRadius = reader.ReadDouble();
			OuterFilletRadius = reader.ReadDouble();
		}
	}
}
