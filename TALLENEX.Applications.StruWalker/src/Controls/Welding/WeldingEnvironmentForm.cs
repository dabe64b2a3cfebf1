/*
 * Builds a tool window for one assembly: a property grid edits the input data for new welds, and a
 * row of buttons calls into a WeldingEnvironment made for that assembly. Check, Fix and Undo
 * redraw the 3D view afterwards. The three export buttons first ask for a file or folder, and show
 * a message only when the environment reports that nothing was written.
 */
using System;
using System.Windows.Forms;

namespace TALLENEX.Applications.StruWalker.Controls.Welding
{
    /// <summary>
    /// The welding environment of an assembly: the settings of new welds, and buttons to place a
    /// weld with the weld tool, check and fix the welds, undo, and write the welding file and the
    /// weld marks.
    /// </summary>
    public class WeldingEnvironmentForm : Form
    {
        private readonly StruWalkerControl mStruWalkerControl;
        private readonly WeldingEnvironment mEnvironment;
        /// <summary>
        /// The grid edits this object and each new WeldTool receives it, so changes made in the
        /// grid reach the next weld placed.
        /// </summary>
        private readonly WeldInputData mInputData;

        public WeldingEnvironmentForm(StruWalkerControl struWalkerControl, Assembly assembly)
        {
            mStruWalkerControl = struWalkerControl;
            mEnvironment = new WeldingEnvironment(assembly);
            // The input data starts from the weld standard of the model that owns the assembly.
            mInputData = new WeldInputData(assembly.ParentModel.WeldStandard);

            Text = "Welding";
            Width = 360;
            Height = 520;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;

            var properties = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = mInputData };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            buttons.Controls.Add(Button("Create weld", CreateWeld));
            buttons.Controls.Add(Button("Check", () => { mEnvironment.CheckWelds(); mStruWalkerControl.View3DControl.Invalidate(); }));
            buttons.Controls.Add(Button("Fix", FixWelds));
            buttons.Controls.Add(Button("Undo", () => { mEnvironment.Welding.CommandManager.Undo(); mStruWalkerControl.View3DControl.Invalidate(); }));
            buttons.Controls.Add(Button("Welding file...", ExportAws));
            buttons.Controls.Add(Button("Weld marks...", ExportWeldMarks));
            buttons.Controls.Add(Button("Layout marks...", ExportLayoutMarks));
            Controls.Add(properties);
            Controls.Add(buttons);
        }

        /// <summary>
        /// Wraps an action as an auto-sized button whose Click runs it. The method shares its name
        /// with the Button type, yet the new expression inside it still names the type.
        /// </summary>
        private static Button Button(string text, Action action)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (sender, e) => action();
            return button;
        }

        private void CreateWeld()
        {
            // Each press makes a fresh tool and hands it to the 3D view as its active user tool.
            var tool = new WeldTool(mStruWalkerControl, mEnvironment.Welding) { InputData = mInputData };
            mStruWalkerControl.View3DControl.SelectUserTool(tool);
        }

        private void FixWelds()
        {
            // A new fixer is built for each press, so nothing carries over from an earlier fix.
            // The view is redrawn whether or not FixWelds found anything to fix.
            var fixer = new WeldFixer(false, true, true, true, true, true, true, true, true, null, true);
            mEnvironment.FixWelds(fixer);
            mStruWalkerControl.View3DControl.Invalidate();
        }

        private void ExportAws()
        {
            using (var dialog = new SaveFileDialog { Filter = "XML|*.xml" })
            {
                // The export runs only after OK; the message appears when the export ran but no
                // file exists afterwards.
                if (dialog.ShowDialog(this) == DialogResult.OK && !mEnvironment.ExportAws(dialog.FileName))
                {
                    MessageBox.Show(this, "No welding file could be written for this assembly.", Text);
                }
            }
        }

        private void ExportWeldMarks()
        {
            using (var dialog = new FolderBrowserDialog())
            {
                // A null result from ExportWeldMarks means no file was written.
                if (dialog.ShowDialog(this) == DialogResult.OK && mEnvironment.ExportWeldMarks(dialog.SelectedPath) == null)
                {
                    MessageBox.Show(this, "The main part of this assembly has no NC file.", Text);
                }
            }
        }

        private void ExportLayoutMarks()
        {
            using (var dialog = new FolderBrowserDialog())
            {
                // As with the weld marks, null means no file was written; this covers both a main
                // part without an NC file and no main part at all.
                if (dialog.ShowDialog(this) == DialogResult.OK && mEnvironment.ExportLayoutMarks(dialog.SelectedPath) == null)
                {
                    MessageBox.Show(this, "The main part of this assembly has no NC file.", Text);
                }
            }
        }
    }
}
