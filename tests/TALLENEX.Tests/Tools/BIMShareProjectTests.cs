/*
 * Exercises BIMShare sharing in a temporary folder. A project is created from a SmallModel
 * document and reopened as a second copy, and the tests check how markup, clash and annotation
 * files are noticed, merged and written. Events raised by the timer-driven checks are waited for
 * with ManualResetEventSlim and a time limit. Markup builds a one-note text markup, and
 * WriteMarkups writes a markups file the way another copy would. Each test deletes its folder in
 * finally.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Applications.StruWalker.Controls.BIMShare;
using TALLENEX.Applications.StruWalker.Controls.BIMShare.Models;
using TALLENEX.Applications.StruWalker.Controls.MarkUps;
using TALLENEX.Shared.Geometry;
using Xunit;

namespace TALLENEX.Tests.Tools
{
	public class BIMShareProjectTests
	{
		/// <summary>
		/// Builds a markup for the given model over an 800×600 view, holding one TEXT redline whose
		/// shape is cast to set its text.
		/// </summary>
		private static MarkUp Markup(StruWalkerModel model, string text)
		{
			Rectangle view = new Rectangle(0, 0, 800, 600);
			MarkUp markUp = new MarkUp(new List<string> { model.Identifier }, view);
			RedLine note = new RedLine(Shapes.TEXT, view);
			((Markup_TextShape)note.Shape).Text = text;
			markUp.RedLines.Add(note);
			return markUp;
		}

		[Fact]
		public void ASharedProjectsMarkupShowsInASecondCopyAfterAReload()
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			try
			{
				SmallModel small = new SmallModel();
				small.AddBox("C1", Vector3.Zero, 200, 200, 3000);
				BIMShareProject first = new BIMShareProject();
				// The project's master.asproj in this folder is what the second copy opens below.
				Assert.True(first.NewBimShareProject(small.Document, folder));

				StruWalkerDocument copy = StruWalkerDocument.DeserializeFromFolder(Path.Combine(folder, "master.asproj"), null);
				// The second project is tied to the copy document, and its reload merges shared
				// changes into that document.
				BIMShareProject second = new BIMShareProject(Path.Combine(folder, "master.asproj"), false, false, false, copy);

				// A markup of the second copy that is not shared yet stays through the merge.
				MarkUp local = Markup(copy.Models[0], "local only");
				// The local markup is added before anything is shared, so the merge below must
				// keep it alongside the incoming one.
				copy.MarkUps.Add(local);
				using (ManualResetEventSlim changed = new ManualResetEventSlim())
				{
					// The handler is attached before the first copy saves, and it signals only
					// when the change is in the markups.
					second.ChangeDetected += sender => { if (second.Markups.Changed) changed.Set(); };
					small.Document.MarkUps.Add(Markup(small.Model, "check the splice"));
					first.Save();
					// The item sets check a written file 10 s after the last write and count it 5 s later.
					Assert.True(changed.Wait(60000));
				}
				// The detected change must be reported as needing a refresh before Reload merges
				// it.
				Assert.True(second.RefreshRequired());
				second.Reload();

				// The shared markup comes first and the local one follows as the very same object,
				// not a copy.
				Assert.Equal(2, copy.MarkUps.Count);
				Assert.Equal("check the splice", ((Markup_TextShape)copy.MarkUps[0].RedLines[0].Shape).Text);
				Assert.Same(local, copy.MarkUps[1]);

				// A copy opened now reads the shared markup with the project.
				StruWalkerDocument opened = StruWalkerDocument.DeserializeFromFolder(Path.Combine(folder, "master.asproj"), null);
				Assert.Equal("check the splice", ((Markup_TextShape)Assert.Single(opened.MarkUps).RedLines[0].Shape).Text);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		/// <summary>
		/// Writes two 32-bit integers and then the one markup serialised at the given version,
		/// which LoadMarkupsFile reads back.
		/// </summary>
		private static void WriteMarkups(string file, MarkUp markup, byte version)
		{
			using (BinaryWriter writer = new BinaryWriter(File.Create(file)))
			{
				writer.Write(2);
				writer.Write(1);
				markup.Serialize(writer, version);
			}
		}

		[Fact]
		public void AnotherUsersEditAtTheEndOfAMarkupCountsAsAChange()
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			try
			{
				SmallModel small = new SmallModel();
				byte version = small.Document.DocumentFileVersion;
				// A two-point freehand redline is put in front of the text note, so the text note
				// becomes the last redline at index 1.
				RedLine line = new RedLine(Shapes.FREEHAND, new Rectangle(0, 0, 800, 600));
				line.MousePoints.AddRange(new[] { new Point(10, 10), new Point(50, 50) });
				MarkUp markup = Markup(small.Model, "first");
				markup.RedLines.Insert(0, line);
				small.Document.MarkUps.Add(markup);
				string file = folder + "\\markups.asf";
				WriteMarkups(file, markup, version);
				// Created after the file is written, so its stored copy matches the file and no
				// item counts as changed.
				BIMShare_Markups shared = new BIMShare_Markups(folder, small.Document);
				Assert.Equal(0, shared.ChangedItemsCount);

				// The other copy retypes the text of the markup's last redline.
				MarkUp edited = shared.LoadMarkupsFile(file, version)[0];
				((Markup_TextShape)edited.RedLines[1].Shape).Text = "checked";
				WriteMarkups(file, edited, version);
				// Reading the file again compares it with the stored markups, and the retyped text
				// counts as one change.
				shared.InitialiseMarkups(file, version);
				Assert.Equal(1, shared.ChangedItemsCount);

				// The other copy moves only the final mouse point of the first redline.
				WriteMarkups(file, markup, version);
				// The file is back to the original markup before this second edit is made.
				edited = shared.LoadMarkupsFile(file, version)[0];
				// Only the last point moves, from (50, 50) to (60, 50), and it must still count as
				// a change.
				edited.RedLines[0].MousePoints[1] = new Point(60, 50);
				WriteMarkups(file, edited, version);
				shared.InitialiseMarkups(file, version);
				Assert.Equal(1, shared.ChangedItemsCount);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void ASharedProjectOpensWithAnEmptyFileInItsClashFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			try
			{
				SmallModel small = new SmallModel();
				small.AddBox("C1", Vector3.Zero, 200, 200, 3000);
				Assert.True(new BIMShareProject().NewBimShareProject(small.Document, folder));
				// An empty file in the project's Clash subfolder must not count as a clash change
				// when the project is opened.
				File.WriteAllBytes(Path.Combine(folder, "Clash", "notes.txt"), new byte[0]);

				StruWalkerDocument copy = StruWalkerDocument.DeserializeFromFolder(Path.Combine(folder, "master.asproj"), null);
				BIMShareProject opened = new BIMShareProject(Path.Combine(folder, "master.asproj"), false, false, false, copy);

				Assert.False(opened.Clashes.Changed);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void AnnotationsSharedWithoutAModelKeepTheirFileAfterTheFolderCheck()
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			try
			{
				SmallModel small = new SmallModel();
				Entity column = small.AddBox("C1", Vector3.Zero, 200, 200, 3000);
				// The file as Save writes it for no annotations: version 4, then a count of 0.
				string file = Path.Combine(folder, "Annotations.asf");
				File.WriteAllBytes(file, new byte[] { 4, 0, 0, 0, 0, 0, 0, 0 });
				// Built while the folder holds only this empty annotations file and no model is
				// set.
				BIMShare_ModelAnnotations shared = new BIMShare_ModelAnnotations(folder, small.Document);
				using (ManualResetEventSlim checkedFolder = new ManualResetEventSlim())
				{
					shared.UpdateEvent += sender => checkedFolder.Set();
					// The handler is attached before the timer starts, and the folder check must
					// raise UpdateEvent within 10 s.
					shared.SetupUpdateTimer(1);
					Assert.True(checkedFolder.Wait(10000));
				}
				// The folder check has closed the file again.
				new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();

				// The model is set only after the folder check, and an annotation is then added on
				// the column.
				shared.Model = small.Model;
				small.Model.Annotations.Add(new Annotation(column, new Vector3(100, 100, 3000), new Vector3(600, 100, 3500)) { OriginalText = "Check base plate" });
				shared.Save();

				// Save writes over the same file, and reading it back gives the one annotation
				// with its text.
				Assert.Equal("Check base plate", Assert.Single(shared.LoadAnnotationFile(file, small.Document)).OriginalText);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
