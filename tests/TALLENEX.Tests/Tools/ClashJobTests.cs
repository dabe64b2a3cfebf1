/*
 * Tests the clash checker on small box frames, both directly and through the main window. Frame
 * and InClashedFrame build the geometry. Run starts a job that tests the model's parts against
 * each other, pumps the UI thread until CompleteEvent fires and requires Completed status. The
 * window tests start a job from the Clash menu, open the results list through DialogAnswers, and
 * check the markers drawn in the view, the notes editor and isolation of a result.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Applications.StruWalker.Controls.Clash;
using TALLENEX.Shared.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.Utility;
using TALLENEX.Tests.StruWalker;
using Xunit;

namespace TALLENEX.Tests.Tools
{
	public class ClashJobTests
	{
		/// <summary>
		/// Two columns that overlap by 100 and a third standing 50 clear of the second.
		/// </summary>
		private static SmallModel Frame(out Entity first, out Entity second, out Entity apart)
		{
			// Along X, C1 covers 0 to 200, C2 100 to 300 and C3 350 to 550, so C1 and C2 share
			// 100, C2 and C3 are 50 apart, and C1 and C3 are 150 apart.
			SmallModel small = new SmallModel();
			first = small.AddBox("C1", Vector3.Zero, 200, 200, 3000);
			second = small.AddBox("C2", new Vector3(100, 0, 0), 200, 200, 3000);
			apart = small.AddBox("C3", new Vector3(350, 0, 0), 200, 200, 3000);
			return small;
		}

		private static ClashJob Run(SmallModel small, bool overlap, double minimumDistance)
		{
			ClashJob job = new ClashJob(UnitsOfMeasurement.Metric);
			job.CheckOverlap = overlap;
			// A distance of 0 turns the minimum-distance check off, so Run(small, true, 0) checks
			// overlaps only.
			job.CheckMinimumDistance = minimumDistance > 0;
			job.MinimumDistance = minimumDistance;
			// One group over all parts of the model, with self-clash on, so the model's parts are
			// tested against each other.
			job.SelectionGroups.Add(new ClashGroup { GroupType = ClashGroup.SelectionGroupType.All, ModelIdentifier = small.Model.Identifier, SelfClash = true });
			using (ManualResetEventSlim done = new ManualResetEventSlim())
			{
				// Subscribed before Start so that a completion raised early is not missed.
				job.CompleteEvent += (sender, e) => done.Set();
				Assert.True(job.Start(small.Document));
				Assert.True(UIThreadTestFramework.PumpUntil(() => done.IsSet, TimeSpan.FromMinutes(1)));
			}
			Assert.Equal(ClashJob.ClashStatus.Completed, job.Status);
			return job;
		}

		[Fact]
		public void TwoOverlappingMembersGiveOneClash()
		{
			Entity first, second, apart;
			SmallModel small = Frame(out first, out second, out apart);

			ClashJob job = Run(small, true, 0);

			ClashResult clash = Assert.Single(job.Results);
			Assert.Equal(ClashResult.ResultType.Overlap, clash.Type);
			// Which part is ObjectA is not fixed, so both pairs are sorted by hash code and
			// compared without regard to order.
			Assert.Equal(new[] { first, second }.OrderBy(e => e.GetHashCode()), new[] { clash.ObjectA, clash.ObjectB }.OrderBy(e => e.GetHashCode()));
		}

		[Fact]
		public void ARerunKeepsTheReviewOfAClashThatIsStillThere()
		{
			Entity first, second, apart;
			SmallModel small = Frame(out first, out second, out apart);
			ClashJob job = Run(small, true, 0);
			ClashResult reviewed = job.Results[0];
			reviewed.Status = ClashResult.ResultStatus.Resolved;
			reviewed.Notes = "moved in revision B";

			using (ManualResetEventSlim done = new ManualResetEventSlim())
			{
				job.CompleteEvent += (sender, e) => done.Set();
				Assert.True(job.Start(small.Document));
				Assert.True(UIThreadTestFramework.PumpUntil(() => done.IsSet, TimeSpan.FromMinutes(1)));
			}

			ClashResult rerun = Assert.Single(job.Results);
			// The rerun makes a new result object but carries over the review status, notes and
			// reference of the matching clash.
			Assert.NotSame(reviewed, rerun);
			Assert.Equal(ClashResult.ResultStatus.Resolved, rerun.Status);
			Assert.Equal("moved in revision B", rerun.Notes);
			Assert.Equal(reviewed.Reference, rerun.Reference);
		}

		[Theory]
		[InlineData(30, true)]
		[InlineData(100, false)]
		public void AMinimumDistanceJobFlagsAMemberOnlyWhenItsGapIsWider(double minimumDistance, bool flagged)
		{
			Entity first, second, apart;
			SmallModel small = Frame(out first, out second, out apart);

			// With 30, the 50 gap to C3 is wider, and C3 is the only ObjectA expected; with 100,
			// the gap is narrower and no minimum-distance result is expected.
			ClashJob job = Run(small, false, minimumDistance);

			Assert.Equal(flagged ? new[] { apart } : new Entity[0], job.Results.Where(r => r.Type == ClashResult.ResultType.MinimumDistance).Select(r => r.ObjectA).ToArray());
		}

		/// <summary>
		/// Two columns 4000 apart and a beam at 2400 running through both, in the main window, with
		/// Clash > New clash job run to its end.
		/// </summary>
		private static void InClashedFrame(Action<StruWalkerForm, ClashJob> test)
		{
			// C1 spans X -100 to 100 and C2 3900 to 4100, both up to 3000; B1 spans X -300 to 4300
			// at heights 2400 to 2600, so it passes through each column and the job finds two
			// overlaps.
			SmallModel small = new SmallModel();
			small.AddBox("C1", new Vector3(-100, -100, 0), 200, 200, 3000);
			small.AddBox("C2", new Vector3(3900, -100, 0), 200, 200, 3000);
			small.AddBox("B1", new Vector3(-300, -50, 2400), 4600, 100, 200);
			MainWindowMenuTests.InMainWindow(form =>
			{
				MainWindowMenuTests.MenuItem(form, "C&lash", "New clash job (all parts)").PerformClick();
				// The menu item adds exactly one job to the document; the test then waits for it
				// to reach Completed.
				ClashJob job = form.StruWalkerControl.StruWalkerDocument.ClashJobs.Single();
				Assert.True(UIThreadTestFramework.PumpUntil(() => job.Status == ClashJob.ClashStatus.Completed, TimeSpan.FromMinutes(1)));
				test(form, job);
			}, small);
		}

		/// <summary>
		/// Lists the results with Clash > Clash results, does the action to the list and closes it.
		/// </summary>
		private static void ListResults(StruWalkerForm form, Action<ListView> action)
		{
			using (new DialogAnswers(dialog =>
			{
				// The results dialog holds exactly one ListView, and the action runs on it before
				// the dialog is closed.
				action(dialog.Controls.OfType<ListView>().Single());
				dialog.Close();
				return true;
			}))
			{
				MainWindowMenuTests.MenuItem(form, "C&lash", "Clash results...").PerformClick();
			}
		}

		/// <summary>
		/// How many pixels of the result's icon square show its status colour, red for not reviewed.
		/// </summary>
		private static int RedPixels(View3DControl view, ClashResult result)
		{
			Rectangle icon = result.GetClashResultRectangle(view);
			int count = 0;
			using (Bitmap shot = (Bitmap)view.GetScreenshot())
			{
				// The shot is stored bottom row first.
				for (int x = icon.Left; x < icon.Right; x++)
					for (int y = icon.Top; y < icon.Bottom; y++)
					{
						// With a 600-pixel-high shot, for example, row 10 of the icon is read from
						// stored row 589.
						Color pixel = shot.GetPixel(x, shot.Height - 1 - y);
						// A pixel counts when red is more than twice both green and blue: (200,
						// 90, 80) counts, and (200, 120, 80) doesn't.
						count += pixel.R > 2 * pixel.G && pixel.R > 2 * pixel.B ? 1 : 0;
					}
			}
			return count;
		}

		[Fact]
		public void TheListedResultsOfAJobAreDrawnAtTheirCrossings()
		{
			InClashedFrame((form, job) =>
			{
				// Drawn with the depth test, the markers would be hidden in the members.
				form.StruWalkerControl.ClashResultsAlwaysOnTop = true;
				ListResults(form, list => { });

				Assert.Equal(2, job.Results.Count);
				// Each marker needs at least 50 red pixels and no more than 484, the area of a 22
				// by 22 square.
				Assert.All(job.Results, result => Assert.InRange(RedPixels(form.StruWalkerControl.View3DControl, result), 50, 22 * 22));
			});
		}

		[Fact]
		public void ADoubleClickedResultGetsItsNoteInTheEditorAndAClickOnItsLabelOpensItAgain()
		{
			InClashedFrame((form, job) =>
			{
				StruWalkerControl control = form.StruWalkerControl;
				ListResults(form, list =>
				{
					// The second row is double-clicked, and the note is expected on
					// job.Results[1], so the rows follow the order of the results.
					list.Items[1].Selected = true;
					MarkingToolTests.Raise(list, "OnDoubleClick", EventArgs.Empty);
				});
				ClashNotesEditControl editor = control.Controls.OfType<ClashNotesEditControl>().Single();
				Assert.True(editor.Visible);
				editor.ClashResultNotesText = "B1 to stop short";
				// Enter in the editor's text box stores the text as the result's note and hides
				// the editor.
				MarkingToolTests.Raise(editor.Controls.OfType<ACUltraTextBox>().Single(), "OnKeyDown", new KeyEventArgs(Keys.Enter));
				Assert.Equal("B1 to stop short", job.Results[1].Notes);
				Assert.False(editor.Visible);

				Rectangle label = job.Results[1].GetClashResultTextRectangle(control.View3DControl);
				MarkingToolTests.Raise(control.View3DControl, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, label.X + label.Width / 2, label.Y + label.Height / 2, 0));
				MarkingToolTests.Raise(control.View3DControl, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, label.X + label.Width / 2, label.Y + label.Height / 2, 0));
				Assert.True(editor.Visible && editor.ContainsFocus);
				Assert.Equal("B1 to stop short", editor.ClashResultNotesText);
			});
		}

		[Fact]
		public void TheNoteEditorOpensEmptyOnAResultWithoutANote()
		{
			InClashedFrame((form, job) =>
			{
				StruWalkerControl control = form.StruWalkerControl;
				job.Results[1].Notes = "B1 to stop short";
				control.EditClashResultText(job.Results[1]);
				// Opening result 0 after result 1, which has a note, shows that the editor does
				// not carry over the earlier text.
				control.EditClashResultText(job.Results[0]);
				Assert.Equal(string.Empty, control.Controls.OfType<ClashNotesEditControl>().Single().ClashResultNotesText);
			});
		}

		[Fact]
		public void ASelectedResultShowsOnlyItsTwoPartsUntilTheIsolatedResultIsReset()
		{
			InClashedFrame((form, job) =>
			{
				ClashResult result = job.Results[0];
				ListResults(form, list => list.Items[0].Selected = true);

				Assert.Equal(new[] { true, false }, job.Results.Select(r => r.Selected));
				// Both lists are sorted by hash code, so only the set of parts with faces shown is
				// compared.
				Assert.Equal(new[] { result.ObjectA, result.ObjectB }.OrderBy(e => e.GetHashCode()), form.StruWalkerControl.GetAllEntities().Where(e => e.ShowFaces).OrderBy(e => e.GetHashCode()));
				MainWindowMenuTests.MenuItem(form, "C&lash", "Reset isolated result").PerformClick();
				Assert.All(form.StruWalkerControl.GetAllEntities(), e => Assert.True(e.ShowFaces));
			});
		}
	}
}
