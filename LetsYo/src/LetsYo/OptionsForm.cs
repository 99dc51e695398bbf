/*
 * A borderless modal dialog that lets the user pick one string from a list. ShowOptions fills the
 * list, selects the starting row and shows the form modally. Key and mouse handlers on the list
 * set DialogResult, which closes the dialog, and the caller then reads SelectedItem or
 * SelectedIndex. The Shown handler sizes the list to the form, leaving a margin derived from the
 * form width.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using LetsYoControls;
using LetsYoMedia;

namespace LetsYo{
  public class OptionsForm : Form{
    /// <summary>
    /// Margin and corner size in pixels, set to a tenth of the form width each time the form is
    /// shown; GetPath doubles it for the corner arcs.
    /// </summary>
    protected int radius;
    protected Brush formBrush;
    
    protected YoList list;
    
    public OptionsForm(){
      FormBorderStyle = FormBorderStyle.None;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      Shown += new EventHandler(showHandler);
      
      Text =  "LetsYo";
      // Using the same colour for BackColor and TransparencyKey makes the form's own background
      // see-through, so only the list appears.
      this.BackColor = TransparencyKey = LetsYoConfig.MainFormBackColor;
      list = new YoList(true);
      ReSetListUI();
      
      list.KeyUp += new KeyEventHandler(keyUp);
      list.MouseUp += new MouseEventHandler(mouseUp);
      list.MouseDoubleClick += new MouseEventHandler(mouseDbl);
      Controls.Add(list);
    }
    //A simple change UI method
    private void ReSetListUI(){
      list.Font = LetsYoConfig.listFont;
      list.ForeColor = LetsYoConfig.listForeColor;
      list.ItemGradientMode = LetsYoConfig.ListGradientMode;
      list.ItemSelectStartColor = Color.FromArgb(LetsYoConfig.ListSelectStartTransparency, 
      LetsYoConfig.ListItemSelectStartColor);
      list.ItemSelectEndColor = Color.FromArgb(LetsYoConfig.ListSelectEndTransparency, 
      LetsYoConfig.ListItemSelectEndColor);
      list.ItemDeSelectStartColor = Color.FromArgb(LetsYoConfig.ListDeSelectStartTransparency, 
      LetsYoConfig.ListItemDeSelectStartColor);
      list.ItemDeSelectEndColor = Color.FromArgb(LetsYoConfig.ListDeSelectEndTransparency, 
      LetsYoConfig.ListItemDeSelectEndColor);
    }
    private void showHandler(object o, EventArgs ev){
      formBrush = new SolidBrush(LetsYoConfig.ListItemDeSelectStartColor);
      // Example: a form 300 wide and 200 high gives radius 30, so the list sits at (30,30) and is
      // 240 by 170, with no margin at the bottom.
      radius = Width / 10;
      list.Location = new Point(radius, radius);
      list.Size = new Size(Width-(radius*2), Height - radius);
    
      // A bitmap the size of the form becomes the background image; nothing is drawn on it here.
      Bitmap b = new Bitmap(Width, Height);
      Graphics g = Graphics.FromImage(b);
      g.Dispose();
      this.BackgroundImage = b;
      // The list is no tab stop, so the form's activation gives it no focus; its keys need it.
      list.Focus();
    }
    private void showHandler1(object o, EventArgs ev){
      formBrush = new SolidBrush(LetsYoConfig.ListItemDeSelectStartColor);
      radius = Width / 10;
      list.Location = new Point(radius, radius);
      list.Size = new Size(Width-(radius*2), Height - radius);
    
      Bitmap b = new Bitmap(Width, Height);
      Graphics g = Graphics.FromImage(b);
      paintBackground(g);
      this.BackgroundImage = b;
      //for row dialog
      TransparencyKey = BackColor = Color.Wheat;
    }

    private void paintBackground1(Graphics g){
      g.SmoothingMode = SmoothingMode.AntiAlias; 
      Rectangle rect = ClientRectangle;
      rect.Width -= 20;//max width
      rect.Height -= 10;
      GraphicsPath path = GetPath(rect);
      g.FillPath(formBrush, path);            
      path.Dispose();
    }
 
    private void paintBackground(Graphics g){
      g.SmoothingMode = SmoothingMode.AntiAlias;
      GraphicsPath path = GetPath(this.Bounds);
      g.FillPath(formBrush, path);            
      path.Dispose();
    }
    protected GraphicsPath GetPath(Rectangle rc){
      // r is doubled below because each corner arc is drawn in an r-by-r box, so the stored radius
      // becomes the arc diameter.
      int r = radius;
      int x=0;
      int y=0;
      int w=rc.Width;
      int h = rc.Height;

      r <<= 1;
      GraphicsPath path = new GraphicsPath();
      // The diameter is capped at the height and width. For example, radius 30 on a 300 by 40 rect
      // gives 60, then 40. When r is not positive, which happens before Shown sets radius or when
      // the width is under 10, a plain rectangle is used.
      if(r > 0){
        if (r > h)
          r = h;
        if(r > w)
          r = w;
      // The rounded outline always starts at (0,0) and uses only rc's size, while the rectangle
      // fallback keeps rc's location.
      path.AddArc(x, y, r, r, 180, 90);
        
      path.AddArc(x+w-r, y, r, r, 270, 90);
        
        path.AddArc(x+w-r, y+h-r, r, r, 0, 90);
        
        path.AddArc(x, y+h-r, r, r, 90, 90);
        
        path.CloseFigure();
      }
      else{
        path.AddRectangle(rc);
      }
      return path;
    }
    //Exposed Method to choose whole dialog - can be done everytime, so doesnt matter
    public DialogResult ShowOptions(string[] vals, Form parent, int selectIndex){
      // Clearing first lets the same form be reused with a new set of values on each call.
      list.Items.Clear();
      for(int i=0; i < vals.Length; ++i)
        list.Items.Add(vals[i]);
      list.SelectedIndex = selectIndex;
      return ShowDialog(parent);
    }
    //Exposed Returns the string that is selected - change if list can show something more complex
    public object SelectedItem(){
      string s = list.SelectedItem == null ? null : list.SelectedItem.ToString();

      // With ShowIndex set, the text up to the first space is dropped. For example, "3 My Song"
      // gives "My Song". With no space, pos is -1 and the whole string is returned trimmed.
      if(list.ShowIndex){
        if(s != null){
          int pos = s.IndexOf(' ');
          s = s.Substring(pos+1, s.Length-pos-1).Trim();
        }
      }
      return s;
    }
    //Exposed Returns list's index of selected values - doesnt needed to be changd
    public int SelectedIndex(){
      return list.SelectedIndex;
    }
    
    protected void keyUp(object s, KeyEventArgs kev){
      // Setting DialogResult on a modal form closes it, and ShowDialog returns this value. Return
      // or Space accepts and Escape cancels.
      if(kev.KeyCode == Keys.Return || kev.KeyCode == Keys.Space)
        DialogResult = DialogResult.OK;
      if(kev.KeyCode == Keys.Escape)
        DialogResult = DialogResult.Cancel;
    }
    protected void mouseUp(object s, MouseEventArgs mev){
      // A right click anywhere on the list cancels, while a left double-click accepts.
      if(mev.Button == MouseButtons.Right)
        DialogResult = DialogResult.Cancel;
    }

    protected void mouseDbl(object o, MouseEventArgs mev){
      if(mev.Button == MouseButtons.Left)
        DialogResult = DialogResult.OK;
    }
  }
}
