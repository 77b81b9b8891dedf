/*
 * Opens the one file named on the command line in an IRPictureBoxLibrary and exits with 1 if there
 * is no such argument or the file does not open. The mark events all report into a status label at
 * the bottom. A toolbar carries one button per IRObjType value to set the draw mode, a view
 * selector and Save. The image is closed when the form closes.
 */
using System;
using System.Windows.Forms;
using IRImageView;
using IRImageView.DrawIRObj;

// A window that shows the thermal image file named on the command line in the picture box:
// draw marks with the mouse after choosing a mode, Select to click, drag or (Delete key) remove
// them, Save to write them into the file.
static class Program
{
    /// <summary>
    /// Windows Forms needs a single-threaded apartment on the UI thread.
    /// </summary>
    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: IRImageViewExample FILE.hir");
            return 1;
        }
        var box = new IRPictureBoxLibrary { Dock = DockStyle.Fill, ShowDefaulGlobal = true };
        if (!box.OpenImage(args[0]))
        {
            Console.Error.WriteLine("cannot open " + args[0]);
            return 1;
        }
        var status = new Label { Dock = DockStyle.Bottom, Height = 24 };
        // One handler serves hover, click and move, showing the mark's type, index and
        // temperatures.
        IRDrawObjEvent show = (s, o) => status.Text = string.Format("{0}{1}: max {2:F1} min {3:F1} avg {4:F1} °C",
            o.Type, o.Index, o.Tempobj.MaxTemp, o.Tempobj.MinTemp, o.Tempobj.AvgTemp);
        box.ondrawOverObj += show;
        box.onDrawClickObj += show;
        box.onDrawMoveObj += show;
        box.onDrawDeleteObj += (s, o) => status.Text = o.Type + " " + o.Index + " deleted";

        var bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
        foreach (IRObjType mode in Enum.GetValues(typeof(IRObjType)))
        {
            // NONE is labelled Select; for any other value, the enum name is shown with "Obj"
            // removed.
            var b = new Button { Text = mode == IRObjType.NONE ? "Select" : mode.ToString().Replace("Obj", ""), AutoSize = true };
            b.Click += (s, e) => box.DrawMode = mode;
            bar.Controls.Add(b);
        }
        var view = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 120 };
        view.Items.AddRange(new object[] { "IR", "Visible", "PIP", "Fusion" });
        // The list position is used directly as ImageShowType, so the item order fixes which
        // number each view sends.
        view.SelectedIndex = box.ImageShowType;
        view.SelectedIndexChanged += (s, e) => box.ImageShowType = view.SelectedIndex;
        bar.Controls.Add(view);
        var save = new Button { Text = "Save", AutoSize = true };
        save.Click += (s, e) => { box.SaveImage(); status.Text = "saved " + args[0]; };
        bar.Controls.Add(save);

        var form = new Form { Text = args[0], Width = 800, Height = 680 };
        // Windows Forms docks controls in reverse z-order. Adding the box first makes it dock
        // last, so it fills whatever the toolbar and the status label leave.
        form.Controls.Add(box);
        form.Controls.Add(bar);
        form.Controls.Add(status);
        // The image is closed when the form closes, after Application.Run's message loop ends for
        // it.
        form.FormClosed += (s, e) => box.CloseImage();
        Application.Run(form);
        return 0;
    }
}
