/*
 * Borderless modal message dialogs with a message label across the top and a centred row of
 * buttons below it. YoDialog holds the label and an ordered button list, and each subclass adds
 * its buttons in its constructor through addButton. A button's Selection handler sets
 * DialogResult, which ends the modal loop that PopUp starts with ShowDialog. LetsYoDialog's static
 * helpers build a dialog, can copy label and button styling onto it, show it, dispose it and
 * return the result.
 */
namespace LetsYoControls {
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using LetsYo;

    /// <summary>
    /// The base dialog: it sizes itself from the screen, maps shortcut keys to results, and re-lays
    /// out its buttons whenever its size changes.
    /// </summary>
    public class YoDialog:Form {
        /// <summary>
        /// Set only by createImage.
        /// </summary>
        private Image img;

        private YoLabel msgLabel;

        /// <summary>
        /// Buttons in the order they were added. This order is their left-to-right order on screen,
        /// and the first one gets focus in PopUp.
        /// </summary>
        private System.Collections.ArrayList BtnList;

        public YoDialog() {
            msgLabel = new YoLabel();
            BtnList = new System.Collections.ArrayList(1);
            // The dialog starts at a quarter of the primary screen's width and a sixth of its
            // height. For example, a 1920x1080 screen gives 480x180.
            Width = Screen.PrimaryScreen.Bounds.Width / 4;
            Height = Screen.PrimaryScreen.Bounds.Height / 6;
            this.StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            Text = "LetsYo";

            // With KeyPreview on, the form's KeyUp handler sees keys before the focused button
            // does.
            KeyPreview = true;

            this.KeyUp += delegate(object sender, KeyEventArgs kev) {
                               // Y or O gives Yes, and N or Escape gives No, whatever buttons the
                               // subclass shows.
                               if (kev.KeyCode == Keys.Y || kev.KeyCode == Keys.O) {
                                   this.DialogResult = DialogResult.Yes;
                               } else if (kev.KeyCode == Keys.N || kev.KeyCode == Keys.Escape) {
                                   this.DialogResult = DialogResult.No;
                               } // if

                           };

            // Any width change, such as the one PopUp makes for a long message, moves the buttons
            // to their new positions.
            SizeChanged +=
                new System.EventHandler(
                                       delegate(object o, System.EventArgs ev) {
                                           this.layoutButtons();
                                       });

            BackColor = LetsYoConfig.MainFormBackColor;

            BackgroundImageLayout = ImageLayout.Zoom;

            // The label covers the full width and the top third of the form. At 480x180 that is
            // 480x60.
            msgLabel.Size = new Size(Width, Height/3);
            msgLabel.Location = new Point(0, 0);
            msgLabel.Font =
                new Font("Arial", 20.0f);

            msgLabel.AutoSetRadius = true;

            Controls.Add(msgLabel);

        } //YoDialog


        /// <summary>
        /// Makes a bitmap the size of the given form, stores it in img and fills the whole bitmap
        /// black.
        /// </summary>
        private Image createImage(Form form) {
            int h = form.Height;
            int w = form.Width;

            img = new Bitmap(w, h,
                             System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(img);

            Rectangle rect =
                        new Rectangle(0, 0, img.Width, img.Height);

            Rectangle innerRect =
                new Rectangle(rect.Width/10, rect.Height/10,
                              rect.Width*8/10, rect.Height*8/10);

            Region region =
                new Region(rect);

            Region innerRegion =
                new Region(innerRect);

            g.FillRegion(System.Drawing.Brushes.Black, region);

            return img;
        } // createImage


        /// <summary>
        /// The form grows when the measured text plus twice the label radius is wider than the
        /// form, and it never shrinks. For example, 520 pixels of text with radius 10 needs 540,
        /// which is more than 480, so Width becomes 540 and SizeChanged re-lays out the buttons.
        /// </summary>
        public DialogResult PopUp(string msg) {
            msgLabel.Text = msg;
            int neededWidth;
            using (Graphics g = CreateGraphics())
                neededWidth = (int)(g.MeasureString(msg, msgLabel.Font).Width +
                      2*msgLabel.Radius);
            if (neededWidth>Width) Width = neededWidth;

            // Two pixels narrower than the form.
            msgLabel.Width = Width-2;

            if (BtnList.Count>0) ((YoButton) BtnList[0]).Focus();

            return ShowDialog();
        } // PopUp

        /// <summary>
        /// Does the same measuring and widening as the overload above, but ShowDialog gets an
        /// owner, so CenterParent centres the dialog on that window.
        /// </summary>
        public DialogResult PopUp(string msg, IWin32Window owner) {

            msgLabel.Text = msg;
            int neededWidth;
            using (Graphics g = this.CreateGraphics())
                neededWidth = (int) (g.MeasureString(msg, msgLabel.Font).Width +
                      2*msgLabel.Radius);

            if (neededWidth>Width)
                Width=neededWidth;

            msgLabel.Width = Width-2;
            if (BtnList.Count>0) ((YoButton) BtnList[0]).Focus();

            return ShowDialog(owner);
        } // PopUp

        /// <summary>
        /// Adds the button to both the list and the form's controls, then re-lays out every button
        /// so that the new one takes its slot.
        /// </summary>
        protected void addButton(YoButton btn) {
            BtnList.Add(btn);
            this.Controls.Add(btn);
            btn.ByPassRightKey = false;
            layoutButtons();
        } //addButton

        /// <summary>
        /// Copies font, colours, shine and glow from a template button to every button added so
        /// far. It must run after the subclass constructor has added the buttons, as the helpers
        /// do.
        /// </summary>
        public void setButtonUI(YoButton btn) {
            for (int i=0; i<BtnList.Count; i++) {
                YoButton b = (YoButton) BtnList[i];
                b.Font = btn.Font;
                b.ForeColor = btn.ForeColor;
                b.BackColor = btn.BackColor;
                b.ShineColor = btn.ShineColor;
                b.GlowColor = btn.GlowColor;
            } // for
        } // setButtonUI

        /// <summary>
        /// Copies styling from a template label. It also sets the radius to zero with auto radius
        /// off, so PopUp's width check then adds no extra margin.
        /// </summary>
        public void setLabelUI(YoLabel lbl) {
            msgLabel.Font = lbl.Font;
            msgLabel.ForeColor = lbl.ForeColor;
            msgLabel.GradientStartColor = lbl.GradientStartColor;
            msgLabel.GradientEndColor = lbl.GradientEndColor;
            msgLabel.GradientMode = lbl.GradientMode;
            msgLabel.AutoSetRadius = false;
            msgLabel.Radius = 0;
            msgLabel.ShowShadow = lbl.ShowShadow;
            msgLabel.ShadowColor = lbl.ShadowColor;

        } // setLabelUI

        /// <summary>
        /// Each button gets a slot Width/(n+1) wide, and the spare slot is split evenly as left and
        /// right margins. For example, Width 480 with 2 buttons gives w=160, blank=80, x=80 and
        /// 240, y=90 and height 60. With no buttons nothing happens.
        /// </summary>
        private void layoutButtons() {
            int x, y, w;
            y = Height/2;
            w = Width/(BtnList.Count+1);
            for (int i=0; i<BtnList.Count; i++) {
                Button btn = (Button) BtnList[i];
                btn.Height = Height/3;
                btn.Width = w;
                int buttonsWidth = w*BtnList.Count;
                int blank = (Width-buttonsWidth)/2;
                x = blank+i*w;
                btn.Location = new Point(x, y);
            }
        } //layoutButtons

    }

    /// <summary>
    /// A dialog with a single OK button that returns OK.
    /// </summary>
    public class YoOKDialog:YoDialog {
        private YoButton okBtn = new YoButton("OK", "");

        public YoOKDialog() {
            okBtn.Selection += new EventHandler(okHandler);
            addButton(okBtn);
        } // YoOKDialog

        private void okHandler(Object sender, EventArgs ev) {
            DialogResult = DialogResult.OK;
        } // okHandler

    } // YoOKDialog

    /// <summary>
    /// Yes is added first, so it sits on the left and takes focus in PopUp.
    /// </summary>
    public class YoYesNoDialog:YoDialog {
        private YoButton yesBtn = new YoButton("Yes", "Accept");

        private YoButton noBtn = new YoButton("No", "Deny");

        public YoYesNoDialog() {
            yesBtn.Selection += new EventHandler(yesHandler);
            addButton(yesBtn);

            noBtn.Selection += new EventHandler(noHandler);
            addButton(noBtn);

        } // YoYesNoDialog

        private void yesHandler(Object sender, EventArgs ev) {
            DialogResult = DialogResult.Yes;
        } // yesHandler

        private void noHandler(Object sender, EventArgs ev) {
            DialogResult = DialogResult.No;
        }
    }

    /// <summary>
    /// Cancel is added after the inherited Yes and No buttons, so it sits on the right and all
    /// three share the width.
    /// </summary>
    public class YoYesNoCancelDialog:YoYesNoDialog {
        private YoButton cancelBtn = new YoButton("Cancel", "Abort");

        public YoYesNoCancelDialog() {
            cancelBtn.Selection += new EventHandler(cancelHandler);
            addButton(cancelBtn);
        }

        private void cancelHandler(Object sender, EventArgs ev) {
            DialogResult = DialogResult.Cancel;
        }
    }
    /// <summary>
    /// Each helper builds a new dialog, shows it modally, disposes it once it closes and returns
    /// the result.
    /// </summary>
    public class LetsYoDialog {
        private static YoDialog yesNoDialog = new YoYesNoDialog();

        public static DialogResult ShowOKDialog(string msg) {
            YoDialog d = new YoOKDialog();
            DialogResult r = d.PopUp(msg);
            d.Dispose();
            return r;
        }

        public static DialogResult ShowOKDialog(string msg, IWin32Window owner) {
            YoDialog d = new YoOKDialog();
            DialogResult r = d.PopUp(msg, owner);
            d.Dispose();
            return r;
        }

        /// <summary>
        /// The styling is applied before PopUp, so the copied label font and zero radius are used
        /// when PopUp measures the message.
        /// </summary>
        public static DialogResult ShowOKDialog(string msg, YoLabel lbl, YoButton btn) {

            YoDialog d = new YoOKDialog();
            d.setButtonUI(btn);
            d.setLabelUI(lbl);
            DialogResult r = d.PopUp(msg);
            d.Dispose();
            return r;
        }

        public static DialogResult ShowYesNoDialog(string msg) {

            YoDialog d = new YoYesNoDialog();
            DialogResult r = d.PopUp(msg);
            d.Dispose();
            return r;
        } // ShowYesNoDialog

        public static DialogResult ShowYesNoDialog(string msg, YoLabel lbl, YoButton btn) {

            YoDialog d = new YoYesNoDialog();
            d.setButtonUI(btn);
            d.setLabelUI(lbl);
            DialogResult r = d.PopUp(msg);
            d.Dispose();
            return r;

        } // ShowYesNoDialog

        public static DialogResult ShowYesNoDialog(string msg, IWin32Window owner, YoLabel lbl, YoButton btn) {

            YoDialog d = new YoYesNoDialog();
            d.setButtonUI(btn);
            d.setLabelUI(lbl);

            DialogResult r = d.PopUp(msg, owner);
            d.Dispose();
            return r;

        } // ShowYesNoDialog

        /// <summary>
        /// Takes the same steps as the overload above.
        /// </summary>
        public static DialogResult ShowYesNoDialog1(string msg, IWin32Window owner, YoLabel lbl, YoButton btn) {

            YoDialog d = new YoYesNoDialog();
            d.setButtonUI(btn);
            d.setLabelUI(lbl);

            DialogResult r = d.PopUp(msg, owner);
            d.Dispose();
            return r;

        } // ShowYesNoDialog1

        public static DialogResult ShowYesNoCancelDialog(string msg) {
            YoDialog d = new YoYesNoCancelDialog();
            DialogResult r = d.PopUp(msg);
            d.Dispose();
            return r;
        }

        public static DialogResult ShowYesNoCancelDialog(string msg, YoLabel lbl,
                                                         YoButton btn) {
            // Three buttons, so each slot is Width/4 wide.
            YoDialog d = new YoYesNoCancelDialog();
            d.setButtonUI(btn);
            d.setLabelUI(lbl);
            DialogResult r = d.PopUp(msg);
            d.Dispose();
            return r;
        }

    } // LetsYoDialog
}
