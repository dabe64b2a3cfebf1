namespace TALLENEX.Applications.StruWalker.Controls.Profiles
{
	/// <summary>
	/// An angle section: two legs of one thickness meeting at a corner.
	/// </summary>
	public class LProfile : Profile
	{
		public LProfile(string name) : base(name) { }

		public double Depth { get; set; }

		public double Width { get; set; }

		public double Thickness { get; set; }

		public double FilletRadius { get; set; }

		public double EdgeRadius { get; set; }

		/// <summary>
		/// The slope of the inner faces of the legs, as a tangent.
		/// </summary>
		public double LegSlope { get; set; }

		public override ShapeEnum Shape
		{
			get { return ShapeEnum.L; }
		}

		internal override void Serialize(System.IO.BinaryWriter writer)
		{
			base.Serialize(writer);
			writer.Write(Depth);
			writer.Write(Width);
			writer.Write(Thickness);
			writer.Write(FilletRadius);
			writer.Write(EdgeRadius);
			writer.Write(LegSlope);
		}

		/// <summary>
		/// Reads the fields this class adds, after the caller has read the base part.
		/// </summary>
		internal void Deserialize(System.IO.BinaryReader reader)
		{
			Depth = reader.ReadDouble();
			Width = reader.ReadDouble();
			Thickness = reader.ReadDouble();
			FilletRadius = reader.ReadDouble();
			EdgeRadius = reader.ReadDouble();
			LegSlope = reader.ReadDouble();
		}
	}
}
