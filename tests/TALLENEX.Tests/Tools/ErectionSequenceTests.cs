/*
 * Tests the erection sequence built from an integer or a string attribute. AfterTheSequenceRuns
 * opens the model on a throwaway form in a temporary folder, builds the sequence from the Phase
 * definition, enables the animator and advances it by a fixed time. It then hands the control to a
 * check of each part's transparency.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using Xunit;

namespace TALLENEX.Tests.Tools
{
	public class ErectionSequenceTests
	{
		[Fact]
		public void TheErectionSequenceShowsPartsInTheOrderOfAnAttributesValues()
		{
			SmallModel small = new SmallModel();
			small.Model.AddAttributeDefinition("Phase", typeof(int));
			Entity roof = small.AddBox("R1", new Vector3(0, 0, 6000), 6000, 200, 400);
			Entity column = small.AddBox("C1", Vector3.Zero, 200, 200, 3000);
			Entity beam = small.AddBox("B1", new Vector3(0, 0, 3000), 6000, 200, 400);
			roof.SetAttribute("Phase", 3);
			column.SetAttribute("Phase", 1);
			beam.SetAttribute("Phase", 2);

			// Each value gets three seconds, in ascending order of the values.
			AfterTheSequenceRuns(small, 4.5, control =>
			{
				// At 4.5 s, Phase 1 has had its full three seconds and is at 255, Phase 2 is
				// halfway through its step at 127, about half of 255, and Phase 3 has not begun at
				// 0.
				Assert.Equal(255, SmallModel.Find(control, "C1").Transparency);
				Assert.Equal(127, SmallModel.Find(control, "B1").Transparency);
				Assert.Equal(0, SmallModel.Find(control, "R1").Transparency);
			});
		}

		[Fact]
		public void PartsWithAnEmptyOrNoValueShareTheFirstStepOfTheSequence()
		{
			SmallModel small = new SmallModel();
			small.Model.AddAttributeDefinition("Phase", typeof(string));
			small.AddBox("C1", Vector3.Zero, 200, 200, 3000).SetAttribute("Phase", "");
			small.AddBox("C2", new Vector3(2000, 0, 0), 200, 200, 3000);
			small.AddBox("B1", new Vector3(0, 0, 3000), 2200, 200, 400).SetAttribute("Phase", "1");

			AfterTheSequenceRuns(small, 3, control =>
			{
				// The empty value on C1 and the missing value on C2 share the first step, which is
				// complete at 3 s; the step for "1" on B1 starts then and is still at 0.
				Assert.Equal(255, SmallModel.Find(control, "C1").Transparency);
				Assert.Equal(255, SmallModel.Find(control, "C2").Transparency);
				Assert.Equal(0, SmallModel.Find(control, "B1").Transparency);
			});
		}

		/// <summary>Opens the model, runs its erection sequence over Phase for the given time and hands on the view.</summary>
		private static void AfterTheSequenceRuns(SmallModel small, double seconds, Action<StruWalkerControl> check)
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			try
			{
				using (Form form = new Form())
				{
					StruWalkerControl control = small.Open(form, folder);
					ErectionSequenceAnimator animator = new ErectionSequenceAnimator(control);
					Assert.True(animator.GenerateErectionSequenceFromAttribute(control.StruWalkerDocument.Models[0].GetAttributeDefinitionByName("Phase")));
					animator.Enabled = true;
					// The animator is enabled first; Update then advances it by the whole given
					// time in one call.
					animator.Update(TimeSpan.FromSeconds(seconds));
					check(control);
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
