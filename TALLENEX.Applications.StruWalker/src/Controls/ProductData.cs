using System.IO;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// The branding of a product built on the viewer, read from the ProductData folder beside the
	/// program: ProductName.txt holds the name shown in place of the standard one. Without it the
	/// standard texts are used.
	/// </summary>
	public static class ProductData
	{
		static ProductData()
		{
			string folder = Path.Combine(Path.GetDirectoryName(typeof(ProductData).Assembly.Location), "ProductData");
			string nameFile = Path.Combine(folder, "ProductName.txt");
			if (File.Exists(nameFile))
			{
				string name = File.ReadAllText(nameFile).Trim();
				if (name.Length > 0)
				{
					ProductName = name;
					Initialised = true;
				}
			}
		}

		public static bool Initialised { get; private set; }

		public static string ProductName { get; private set; }
	}
}
