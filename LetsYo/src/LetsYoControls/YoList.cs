using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace LetsYoControls
{
	/// <summary> 
	/// A List Control with many features
	/// </summary>
	public class YoList : System.Windows.Forms.Label
	{
		/// <summary>The control located at the left of this control.
		/// Optionally set this so that this control can transfer Keyboard Focus to the left control when Left Key is pressed and last item has already been selected.
		/// </summary>
        public Control leftControl = null;
		/// <summary>
		/// The list of items in this List.
		/// </summary>
        public ItemHolder Items;

        #region Events
        public event System.Windows.Forms.DrawItemEventHandler DrawItem;

        #endregion

        #region Initialization

        public YoList() {
            // Double buffering and painting everything in WM_PAINT are switched on first, so the
            // background and rows are drawn together off-screen.
            StyleSet();
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.StandardClick | ControlStyles.Selectable | ControlStyles.StandardDoubleClick, true);
            // Windows Forms rejects a transparent BackColor unless this style is on, so it must
            // come before the assignment below.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.BackColor = System.Drawing.Color.Transparent;

            this.BorderStyle = BorderStyle.None ;
            // Arrow keys count as dialog navigation keys and would move focus away; the preview
            // handler marks them as input keys so they arrive at KeyDown.
            this.PreviewKeyDown += new PreviewKeyDownEventHandler(previewKeyHandler);
            // KeyDown fires only when OnKeyDown passes a key on to the base class, so these
            // handlers see only page keys, Up, Down, and letters or digits without Alt or Ctrl.
            this.KeyDown += new KeyEventHandler(doKeyDown);
            this.KeyDown += new KeyEventHandler(doAlphaNumKeyDown);
            this.MouseClick += new MouseEventHandler(doMouseClick);
            this.MouseWheel += new MouseEventHandler(mouseWheel);
            this.Items = new ItemHolder(this);
        }

        private void StyleSet() {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            // Opaque stays off so the parent shows through the transparent background behind and
            // between rows.
            this.SetStyle(ControlStyles.Opaque, false);
        }

		/// <summary>
		/// Initialize the control with the option whether the List items will have Indexes.
		/// </summary>
		/// <param name="autoNumber">Whether the List items will have Indexes.</param>
		public YoList(bool autoNumber): this()
		{
			// Set after this() has run, so it overrides the default of false.
			this.autoNumber = autoNumber;
		}
		#endregion
				
        #region Properties
        /// <summary>
        /// -1 means nothing is selected.
        /// </summary>
        private int _SelectedIndex = -1;
		/// <summary> The Selected Index of the Item</summary>
		public int SelectedIndexOld
		{
			get { return _SelectedIndex; }

			// Unlike SelectedIndex, this always snaps the window to the page holding the value and
			// raises the event even when the index is unchanged; WindowSize 5 and value 12 give
			// WinStart 10.
			set 
			{ 
				if(value >= this.Items.Count)
					throw new IndexOutOfRangeException("Item Count: " + this.Items.Count + " Index Set Request: " + value);

				_SelectedIndex = value;
                this.WinStart = value / this.WindowSize * this.WindowSize;

				this.Invalidate();

				this.RaiseSelectedIndexChanged(new EventArgs());
			}
		}

		/// <summary> The Selected Index of the Item in the list</summary>
		public int SelectedIndex
		{
			get { return _SelectedIndex; }

			set 
			{ 
				// Only the upper bound is checked; -1 clears the selection, and other negative
				// values are stored as well.
				if(value >= this.Items.Count)
					throw new IndexOutOfRangeException("Item Count: " + this.Items.Count + " Index Set Request: " + value);

                // An unchanged value returns before the repaint and the event, so listeners hear
                // only real changes.
                if (this._SelectedIndex == value) return;

				_SelectedIndex = value;

                // The window moves only when the new index is off screen, and then to a page
                // boundary; with WindowSize 5 and WinStart 3, index 9 moves WinStart to 5 and
                // index 6 leaves it.
                if (value < this.WinStart || value >= (this.WinStart + WindowSize)) {
                    this.WinStart = (value) / this.WindowSize * this.WindowSize;
                }

				this.Invalidate();

				this.RaiseSelectedIndexChanged(new EventArgs());
			}
		}

		/// <summary> The Selected Item</summary>
		public object SelectedItem
		{
			get
			{
				object item = null;

				// Null when nothing is selected.
				if(this.SelectedIndex >= 0)
					item = this.Items[this.SelectedIndex];

				return item;
			}
		}

		/// <summary> Enables or Disables showing of indexes of Items before Item text.</summary>
		public bool ShowIndex
		{
			get { return autoNumber;	}

			set
			{
				if (autoNumber != value)
				{
					autoNumber = value;
					this.Invalidate();
				}
			}
		}

		/// <summary>Font color of the list.</summary>
		public override System.Drawing.Color ForeColor {
			get {
				return base.ForeColor;
			}
			set {
				base.ForeColor = value;

				if (this.writeBrush != null)
					this.writeBrush.Dispose();

				// The text brush is cached, so it is rebuilt here or text would keep the old
				// color.
				this.writeBrush = new SolidBrush(value);

				this.Invalidate();
			}
		}

		/// <summary> The first color of the gradient when Item is Selected.</summary>
		public Color ItemSelectStartColor {
			get {
				return _ItemSelectStartColor;
			}
			set {
				_ItemSelectStartColor = value;
				SelectBackImage = null;
				this.Invalidate();
			}
		}

		/// <summary> The second color of the gradient when Item is Selected.</summary>
		public Color ItemSelectEndColor {
			get {
				return _ItemSelectEndColor;
			}
			set {
				_ItemSelectEndColor = value;
				SelectBackImage = null;
				this.Invalidate();
			}
		}

		/// <summary> The first color of the gradient when Item is DeSelected.</summary>
		public Color ItemDeSelectStartColor {
			get {
				return _ItemDeSelectStartColor;
			}
			set {
				_ItemDeSelectStartColor = value;
				DeSelectBackImage = null;
				this.Invalidate();
			}
		}

		/// <summary> The second color of the gradient when Item is DeSelected.</summary>
		public Color ItemDeSelectEndColor {
			get {
				return _ItemDeSelectEndColor;
			}
			set {
				_ItemDeSelectEndColor = value;
				DeSelectBackImage = null;
				this.Invalidate();
			}
		}

		/// <summary> The Gradient Mode for the Items. Use System.Drawing.Drawing2D.LinearGradientMode to set this.</summary>
		public LinearGradientMode ItemGradientMode {
			get {
				return _ItemGradientMode;
			}
			set {
				_ItemGradientMode = value;
				SelectBackImage = DeSelectBackImage = null;
				this.Invalidate();
			}
		}
		#endregion

		/// <summary>
		/// OnPaint Method to paint the list.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pev)
		{
			base.OnPaint(pev);
            if (!Visible)
                return;

			Graphics g = pev.Graphics;

			if(this.Items.Count > 0)
			{
                int count = 0;

                // Rows are laid out from WinStart, one Font.Height apart, starting at the top
                // edge.
                for (int i = this.WinStart, row = 0;
                     i < this.Items.Count;
                     i++, row++) {
					// rc is one row tall and as wide as the control.
					int height = this.getItemHeight();
					int	width = this.Width;
					int	x = 0;
					int	y = row * height;
					Rectangle	rc = new Rectangle(x, y, width, height);

					DrawItemState state = DrawItemState.None;
					if(this.SelectedIndex == i)
						state = DrawItemState.Selected;

					DrawItemEventArgs d = new DrawItemEventArgs(g, this.Font, rc, i, state, this.ForeColor, this.BackColor);
					// A DrawItem handler replaces the default drawing for every row; it receives
					// the Graphics object as sender, not the control.
					if(this.DrawItem == null)
						this.DefaultDrawItemHandler(d);
					else
						this.DrawItem(g, d);
                    // The post-increment stops after WindowSize + 1 rows, so the row just below
                    // the last full one is drawn too; Height 100 and Font.Height 15 give
                    // WindowSize 6 and rows at y 0 to 90, the last one clipped.
                    if (count++ == this.WindowSize)
                        break;
				}
			}

		}

		#region Drawing
        // Create the Background for the Selected Item
        Bitmap createBackImage(Color StartColor, Color EndColor) {
            // Renders one row-sized gradient into a bitmap so the path and brush are built once
            // per state rather than once per row.
            Rectangle rect = new Rectangle(0, 0, this.Width, this.getItemHeight());
            Bitmap bmp = new Bitmap(this.Width, this.getItemHeight() );
            Graphics g = Graphics.FromImage(bmp);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            DrawItemBackground(g, rect, StartColor, EndColor, this.ItemGradientMode);
            g.Dispose();
            return bmp;
        }

        Bitmap SelectBackImage = null;
        Bitmap DeSelectBackImage = null;
        //Draw the Selected Item
        private void DrawSelectedItem(Graphics g, Rectangle rect) {
            // Built on first draw and then reused for every row in that state, until a color or the
            // gradient mode changes and its setter drops it.
            if (SelectBackImage == null)
                SelectBackImage = createBackImage(this.ItemSelectStartColor, this.ItemSelectEndColor);
            // DrawImage stretches the cached bitmap to the row bounds.
            g.DrawImage(SelectBackImage, rect);
        }

        //Draw the DeSelected Item
        private void DrawDeSelectedItem(Graphics g, Rectangle rect) {
            if (DeSelectBackImage == null)
                DeSelectBackImage = createBackImage(this.ItemDeSelectStartColor, this.ItemDeSelectEndColor);
            g.DrawImage(DeSelectBackImage, rect);
        }

        private void DefaultDrawItemHandler(DrawItemEventArgs e)
		{
			Graphics g = e.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			
			if((e.State & DrawItemState.Selected) != 0)
                DrawSelectedItem(g, e.Bounds);
			else
                DrawDeSelectedItem(g, e.Bounds);

			Rectangle rect = e.Bounds;
			StringFormat format = new StringFormat(StringFormatFlags.NoWrap);

			if(autoNumber)
			{
				if(e.Index >= 0)
				{
					// Numbers 1 to 9 are indented by 50 / 4 = 12 pixels; larger numbers start at
					// the row's left edge.
					int space = 50;
					if(e.Index < 9)
						rect.X = space / 4;
                    g.DrawString((e.Index + 1) + "", this.Font, writeBrush, rect);
                    // Item text starts 50 pixels in, or 75 from number 100 (index 99) onwards to
                    // leave room for three digits.
                    rect.X = space;
                    if (e.Index >= 10 && e.Index < 99)
                        rect.X = space;
                    if(e.Index >= 99)
                        rect.X = (int)(space * 1.5);
                    // Width shrinks by the same offset so NoWrap text clips at the control's right
                    // edge; Width 200 and index 120 leave 125 pixels.
                    rect.Width -= rect.X;
                    g.DrawString(this.Items[e.Index].ToString(), this.Font, writeBrush, rect, format);
				}
			}
			else
			{
				if(e.Index >= 0)
					g.DrawString(this.Items[e.Index].ToString(), this.Font, writeBrush, rect, format);
			}
			format.Dispose();
		}

		private void UncachedDrawItemHandler(DrawItemEventArgs e)
		{
			// Same layout as DefaultDrawItemHandler, but fills each row's gradient path directly
			// instead of using the cached bitmaps.
			Graphics g = e.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			
			if((e.State & DrawItemState.Selected) != 0)
				this.DrawItemBackground(g, e.Bounds, this.ItemSelectStartColor, this.ItemSelectEndColor, this.ItemGradientMode);
			else
				this.DrawItemBackground(g, e.Bounds, this.ItemDeSelectStartColor, this.ItemDeSelectEndColor, this.ItemGradientMode);

			Rectangle rect = e.Bounds;
			StringFormat format = new StringFormat(StringFormatFlags.NoWrap);

			if(autoNumber)
			{
				if(e.Index >= 0)
				{
					int space = 50;
					if(e.Index < 9)
						rect.X = space / 4;
                    g.DrawString((e.Index + 1) + "", this.Font, writeBrush, rect);
                    rect.X = space;
                    if (e.Index >= 10 && e.Index < 99)
                        rect.X = space;
                    if(e.Index >= 99)
                        rect.X = (int)(space * 1.5);
                    rect.Width -= rect.X;
                    g.DrawString(this.Items[e.Index].ToString(), this.Font, writeBrush, rect, format);
				}
			}
			else
			{
				if(e.Index >= 0)
					g.DrawString(this.Items[e.Index].ToString(), this.Font, writeBrush, rect, format);
			}
		}

		/// <summary>
		/// Returns a GraphicsPath class which can be used for drawing shapes.
		/// </summary>
		/// <param name="rc">The rectangle</param>
		/// <param name="radius">Radius determines the curveness on the the curved edges. The more value the more curved the path.</param>
		/// <returns>Path</returns>
		protected GraphicsPath GetPath(Rectangle rc, int radius)
		{
			int x = rc.X;
			int y = rc.Y;
			int width = rc.Width;
			int height = rc.Height;
			// AddArc takes the arc's bounding box, so the radius is doubled to a diameter; radius
			// 5 gives 10-pixel corner boxes.
			radius <<= 1;
			GraphicsPath gp = new GraphicsPath();
			// A zero or negative radius falls back to a plain rectangle.
			if ( radius > 0 )
			{
				// Clamped so opposite arcs never overlap; a diameter equal to the height gives
				// fully rounded ends.
				if ( radius > height ) 
				{
					radius = height;
				}
				if ( radius > width ) 
				{
					radius = width;
				}
				// Arcs run clockwise from the top-left corner; CloseFigure joins them with
				// straight edges.
				gp.AddArc(x, y, radius, radius, 180, 90);
				gp.AddArc(x + width - radius, y, radius, radius, 270, 90);
				gp.AddArc(x + width - radius, y + height - radius, radius, radius, 0, 90);
				gp.AddArc(x, y + height - radius, radius, radius, 90, 90);
				gp.CloseFigure();
		
			}
			else
			{
				gp.AddRectangle(rc);
			}
		
			return gp;
		}

		private void DrawItemBackground(Graphics g, Rectangle bounds, Color startColor, Color endColor, LinearGradientMode gradientMode)
		{
			Rectangle rect = new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height);
			// ItemSpacing is taken out of the row's own height rather than added between rows, so
			// rows stay Font.Height apart.
			rect.Height -= this.ItemSpacing;

			// The Radius getter already maps the -1 default to half the control height, which
			// GetPath then clamps to the row height.
			int radius = this.Radius;
			if(radius < 0)
				radius = this.Height / 2;

			using(GraphicsPath path = this.GetPath(rect, radius))
			{
				// The gradient spans the full row bounds, not the spacing-reduced fill.
				Brush brush = new LinearGradientBrush(bounds, startColor, endColor, gradientMode);
				g.FillPath(brush, path);
				brush.Dispose();
			}
		}

		/// <summary>
		/// Measures all the Items in the list and sets the heights of items automatically.
		/// </summary>
		/// <param name="sender">Not Used.</param>
		/// <param name="e">The Graphics Object for Measuring.</param>
		private void MeasureItemHandler(object sender,MeasureItemEventArgs e)//using Drawing2D
		{
			e.ItemHeight = (int)e.Graphics.MeasureString((this.Items[e.Index]).ToString(), this.Font).Height;
		}

		// The height of a single item
		private int getItemHeight()
		{
			// Every row uses this one height; hit testing, scrolling and layout all rely on it
			// matching what OnPaint draws.
			return this.Font.Height;
		}

		#endregion
		/// <summary>
		/// Occurs when Selected Index of the List Has Changed.
		/// </summary>
        public event EventHandler SelectedIndexChanged;
		/// <summary>
		/// Occurs when the List has been Cleared.
		/// </summary>
        public event EventHandler Cleared;
		/// <summary>
		/// Occurs when an Item has been Added.
		/// </summary>
		public event EventHandler ItemAdded;
		protected virtual void RaiseCleared(EventArgs ev) {
			if(this.Cleared != null)
				this.Cleared(this, ev);
		}

		protected virtual void RaiseSelectedIndexChanged(EventArgs ev) {
			if(this.SelectedIndexChanged != null)
				this.SelectedIndexChanged(this, ev);
		}

		protected virtual void RaiseItemAdded(EventArgs ev) {
			if(this.ItemAdded != null)
				this.ItemAdded(this, ev);
		}

		#region Methods
		[EditorBrowsable]
		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			// DoubleClick is raised only when the pointer is over an item.
			if(this.GetItemAt(e.Y) > -1)
				base.OnMouseDoubleClick (e);
		}

		protected void doMouseClick(object s, MouseEventArgs mev)
		{
			// Focus comes first so following key presses reach this control.
			this.Focus();

			if(mev.Button == MouseButtons.Left || mev.Button == MouseButtons.Middle)
				this.SelectItemAt(mev.Y);
		}

        // Select an Item at y
        private void SelectItemAt(int y) {
            int itemHeight = this.getItemHeight();
            if (y >= 0 && y < (itemHeight * this.Items.Count)) {
                int index = GetItemAt(y);
                if (index > -1) {
                    // Writes the field directly, bypassing the SelectedIndex setter: the window
                    // does not move and the event fires even when the same item is clicked again.
                    this._SelectedIndex = index;
                    this.Invalidate();
                    RaiseSelectedIndexChanged(new EventArgs());
                }
            }
        }

		/// <summary>
		/// Returns the index of an item at y coord.
		/// </summary>
		/// <param name="y">The Y coord of the Item.</param>
		/// <returns>Index of the Item</returns>
        public int GetItemAt(int y) {
            int itemHeight = this.getItemHeight();

            // The bound counts all items, not only those from WinStart, so the index check below
            // catches rows past the end.
            if (y >= 0 && y < (itemHeight * this.Items.Count)) {
                // y is relative to the control's top edge; Font.Height 15, WinStart 10 and y 47
                // give index 13, which with 12 items returns -1.
                int index = (y / itemHeight) + this.WinStart;

                if (index < this.Items.Count)
                    return index;
            }

            return -1;
        }

        private void mouseWheel(object o, MouseEventArgs mev) {
            if (mev.Location.X < 0 || mev.Location.Y < 0)
                return;

            // One row per wheel event whatever the Delta size; the WinStart setter drops moves
            // below 0 or past the last item, and the selection does not follow.
            if (mev.Delta > 0)
                this.WinStart--;
            else
                this.WinStart++;
        }

		private void previewKeyHandler(object o, PreviewKeyDownEventArgs pkev)
		{
			//Intercept Arrow Keys
			if(pkev.KeyCode == Keys.Left || pkev.KeyCode == Keys.Right || pkev.KeyCode == Keys.Up || pkev.KeyCode == Keys.Down)
			{
				pkev.IsInputKey = true;
			}
			if(pkev.Control && pkev.KeyCode == Keys.Left)
				pkev.IsInputKey = true;
		}

		private void doAlphaNumKeyDown(object o, KeyEventArgs kev)
		{
			System.Console.WriteLine(kev.KeyValue);
			if(kev.KeyValue == (int)'a')
			{
				MessageBox.Show("" + 'a' + "Down");
			}
		}

        #region Navigation
        private int _WinStart = 0;

        void doPageDown() {
            // Selects the first item of the next page, which lies outside the window, so the
            // setter scrolls to it; WindowSize 5, WinStart 10 and 17 items select 15.
            if (WinStart + WindowSize < Items.Count)
                this.SelectedIndex = (WinStart + WindowSize);
        }

        void doPageUp() {
            // Needs a full page above WinStart; if wheel scrolling left WinStart at 3 with
            // WindowSize 5, PageUp does nothing.
            if (WinStart - WindowSize >= 0)
                this.SelectedIndex = (WinStart - WindowSize);
        }

        protected int WinStart {
            get { return this._WinStart; }
            set {
                // Out-of-range values are ignored without error; with an empty list every value is
                // rejected.
                if (value < 0 || value >= this.Items.Count)
                    return;

                this._WinStart = value;
                this.Invalidate();
            }
        }

        int endIndex {
            get {
                // Last visible index, clamped to the list; Height 100, Font.Height 15 and WinStart
                // 10 give 15, or Count - 1 if smaller.
                int ret = ((this.Height / this.getItemHeight()) + this.WinStart) - 1;
                if (this.Items.Count == 0)
                    return 0;
                else if (ret >= this.Items.Count)
                    return this.Items.Count - 1;
                return ret;
            }
        }

        int WindowSize {
            get {
                // Number of whole rows that fit, never below 1, so the page arithmetic never
                // divides by zero.
                int ret = this.Height / this.getItemHeight();
                if (ret == 0)
                    return 1;
                return ret;
            }
        }
		#endregion

		#region Event Handlers
		/// <summary>
		/// Handles down key navigation
		/// </summary>
		/// <param name="s"></param>
		/// <param name="kev"></param>
		protected void doKeyDown(object s, KeyEventArgs kev)
		{
			// OnKeyDown sets Handled after wrapping Up or Down at the ends, so the key is skipped
			// here instead of stepping a second time.
			if(!kev.Handled)
			{
                if (kev.KeyCode == System.Windows.Forms.Keys.Next)
                    doPageDown();
                else if (kev.KeyCode == System.Windows.Forms.Keys.Prior)
                    doPageUp();
                else if (kev.KeyCode == Keys.Down) {
                    // With no selection, Down selects item 0; Up does nothing.
                    if (this.Items.Count > 0) {
                        if ((SelectedIndex + 1) < this.Items.Count) {
                            SelectedIndex = (SelectedIndex + 1);
                            // Realigns the window to a page boundary even when the setter left it
                            // alone; with WindowSize 5 and WinStart 3, stepping to 8 moves
                            // WinStart to 5.
                            this.WinStart = this.SelectedIndex / this.WindowSize * this.WindowSize;
                        }
                    }
                }
                else if (kev.KeyCode == Keys.Up) {
                    if (this.Items.Count > 0) {
                        if ((SelectedIndex - 1) >= 0) {
                            SelectedIndex = (SelectedIndex - 1);
                            this.WinStart = this.SelectedIndex / this.WindowSize * this.WindowSize;
                        }
                    }
                }
                else 
                    this.handleAlphaNum(kev);


			} //end of kev not handled
		}

		private bool isAlphaNumFwdOnly(KeyEventArgs kev)
		{
			// Same test as isAlphaNum, but Shift is rejected too.
			int kvalue = kev.KeyValue;

			if(!(kev.Alt || kev.Control || kev.Shift))
				if((kvalue >= 48 && kvalue <= 57)	//0-9
					|| (kvalue >= 65 && kvalue <= 90) //A-Z
					)
					return true;
			return false;
		}

		private bool isAlphaNum(KeyEventArgs kev)
		{
			// 48-57 and 65-90 are the virtual-key codes of the top-row digit keys and the letter
			// keys; numeric keypad digits have other codes and do not match.
			int kvalue = kev.KeyValue;

			if(!(kev.Alt || kev.Control))
				if((kvalue >= 48 && kvalue <= 57)	//0-9
					|| (kvalue >= 65 && kvalue <= 90) //A-Z
					)
					return true;
			return false;
		}

		private void handleAlphaNum(KeyEventArgs kev)
		{
			//Handles AlphaNumeric Searching through the Items
			//Searches backwards when Shift is held

			int kvalue = kev.KeyValue;
			if(!(kev.Alt || kev.Control))
				if((kvalue >= 48 && kvalue <= 57)	//0-9
					|| (kvalue >= 65 && kvalue <= 90) //A-Z
					)
				{
					string s;
					int i, j;

					// The search starts from the current selection, so with no selection nothing
					// happens.
					if(SelectedIndex == -1)
						return;

					if(!kev.Shift)
					{
						// Visits each item once, wrapping past the end, and selects the first item
						// other than the current one whose text starts with the key's character;
						// items with empty text are skipped.
						for(i = 0, j = SelectedIndex; i < this.Items.Count; j++)
						{
							if(j == this.Items.Count)
								j = 0;
							s = this.Items[j].ToString();
							// KeyValue for a letter is its uppercase code, hence ToLower on both
							// sides.
							if(s.Length > 0 && char.ToLower(s[0]) == char.ToLower((char)kvalue))
							{
								// If only the current item matches, the loop runs out and the
								// selection stays; with Apple, Bear, Avocado and Apple selected, A
								// selects Avocado and a second A wraps back to Apple.
								if(j != SelectedIndex)
								{
									SelectedIndex = j;
									break;
								}
							}
							i++;
						}
					}
					else
					{
						// Same walk backwards, wrapping from index 0 to the last item.
						for(i = 0, j = SelectedIndex; i < this.Items.Count; j--)
						{
							if(j == -1)
								j = this.Items.Count - 1;
							s = this.Items[j].ToString();
							if(s.Length > 0 && char.ToLower(s[0]) == char.ToLower((char)kvalue))
							{
								if(j != SelectedIndex)
								{
									SelectedIndex = j;
									break;
								}
							}
							i++;
						}
					}
				}
		}

		private void handleAlphaNumFwdOnly(KeyEventArgs kev)
		{
			//Handles AlphaNumeric Searching through the Items

			int kvalue = kev.KeyValue;
			if(!(kev.Alt || kev.Control || kev.Shift))
				if((kvalue >= 48 && kvalue <= 57)	//0-9
					|| (kvalue >= 65 && kvalue <= 90) //A-Z
					)
				{
					string s;

					if(SelectedIndex == -1)
						return;
					
					for(int i = 0, j = SelectedIndex; i < this.Items.Count; j++)
					{
						if(j == this.Items.Count)
							j = 0;
						s = this.Items[j].ToString();
						if(s.Length > 0 && char.ToLower(s[0]) == char.ToLower((char)kvalue))
						{
							if(j != SelectedIndex)
							{
								SelectedIndex = j;
								break;
							}
						}
						i++;
					}
				}
		}
		#endregion

        /// <summary>
        /// The key of the last KeyDown since the list took the focus. A KeyUp of another key is not
        /// passed on: its KeyDown went to the control that had the focus, such as a button whose
        /// Enter moved the focus here.
        /// </summary>
        private Keys keyDownCode = Keys.None;

        protected override void OnGotFocus(EventArgs e)
        {
            keyDownCode = Keys.None;
            base.OnGotFocus(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
		{
			keyDownCode = e.KeyCode;
			// Ctrl with an arrow is swallowed here and never reaches KeyDown subscribers.
			e.Handled = e.Control && e.KeyCode == (Keys.Right) || e.Control && e.KeyCode == (Keys.Left) || e.Control && e.KeyCode == (Keys.Down) || e.Control && e.KeyCode == (Keys.Up);
			if(e.Handled)
			{
				return;
			}

			if(e.KeyCode == Keys.Up)
			{
				// Wraps only with more than one item; Handled stops doKeyDown from moving again.
				if(this.SelectedIndex == 0 && this.Items.Count > 1)
				{
					this.SelectedIndex = this.Items.Count - 1;
					e.Handled = true;
				}
			}

			if(e.KeyCode == Keys.Down)
			{
				if(Items.Count > 1 && this.SelectedIndex == this.Items.Count - 1)
				{
					this.SelectedIndex = 0;
					e.Handled = true;
				}
			}

			
			if(e.KeyCode == Keys.Left)
			{
				// Left is consumed whether or not leftControl is set.
				if(this.leftControl != null)
					this.leftControl.Focus();
				e.Handled = true;
			}

			// Only these keys and letters or digits raise KeyDown; Home, End, Enter and the rest
			// stop here. Navigation codes 33 to 40 lie below 48, so no key reaches the base twice.
			if
				(
					e.KeyCode == Keys.Prior
					|| e.KeyCode == Keys.Next
					|| e.KeyCode == Keys.Up
					|| e.KeyCode == Keys.Down
				)
				base.OnKeyDown(e);
			if(e.KeyCode == Keys.Right)
				e.Handled = true;
			if(this.isAlphaNum(e))	//interaction handled by specific classes
				base.OnKeyDown (e);
			
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (e.KeyCode != keyDownCode)
				return;
			// Up and Down are marked handled but still passed to base, so KeyUp subscribers see
			// them with Handled set.
			if
				(
					e.KeyCode == Keys.Up
					|| e.KeyCode == Keys.Down				
				)
				//Disable List scrollling using up and down keys
				e.Handled = true;
			
			base.OnKeyUp (e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// Every character is marked handled before subscribers see it.
			e.Handled = true;
			base.OnKeyPress (e);
		}

		#endregion

		#region Variables

		private int _ItemSpacing = 0;
		/// <summary>The space in pixels between two items.</summary>
		public int ItemSpacing {
			get {
				return _ItemSpacing;
			}
			set {
				if(value < 0)
					throw new Exception("Index Spacing Cannot be Less Than 0");
				_ItemSpacing = value;
				this.Invalidate();
			}
		}
		/// <summary>
		/// -1 means half the control height; the setter rejects negatives, so once changed this
		/// default cannot be restored.
		/// </summary>
		protected int _radius = -1;

		/// <summary> Get or Set the Curvedness of the Corners of the Item. If Radius is greater than height or
		/// width then radius will be set to height or width whichever is smaller.</summary>
		public int Radius {
			get {
				if(_radius < 0)
					return this.Height/2;
				return _radius;
			}
			set {
				if(value < 0)
					throw new Exception("Radius Cannot be Negative");
				_radius = value;
				this.Invalidate();
			}
		}
		/// <summary> The menu can have index numbers before text like 1 Music 2 Download 3 Settings etc.
		/// This variable sets these indexes. Set to False for normal menu.</summary>
		protected bool autoNumber = false;
		
		/// <summary> Whether the control should have Dotted Lines conveying that it has focus.</summary>
		protected bool drawFocus = false;

		/// <summary> The first color of the gradient when Item is Selected.</summary>
		protected Color _ItemSelectStartColor = Color.Black;
        /// <summary> The second color of the gradient when Item is Selected.</summary>
		protected Color _ItemSelectEndColor = Color.Gray;
		/// <summary> The First Color of the Gradient when an Item is NOT selected.</summary>
		protected Color _ItemDeSelectStartColor = Color.DarkGreen;
        /// <summary> The Second Color of the Gradient when an Item is NOT selected.</summary>
		protected Color _ItemDeSelectEndColor = Color.WhiteSmoke;

		/// <summary> The Gradient Mode of the Item. Use System.Drawing.Drawing2D.LinearGradientMode to set this.</summary>
		protected LinearGradientMode _ItemGradientMode = LinearGradientMode.Horizontal;

        protected Brush writeBrush
        {
			get 
			{
                // Created on first use from the current ForeColor.
                if (this.TextWriteBrush == null)
                    return this.TextWriteBrush = new SolidBrush(this.ForeColor);
                else return this.TextWriteBrush;
			}
			set
			{
                // The previous brush is disposed, so a brush assigned here becomes the control's
                // to dispose.
                if(this.TextWriteBrush != null)
                    this.TextWriteBrush.Dispose();
                this.TextWriteBrush = value;
			}
		}

        private Brush TextWriteBrush = null;
		#endregion

		/// <summary>
		/// Implementation of the ItemHolder class to hold an enumerable list of object to be used as items.
		/// </summary>
		public class ItemHolder
        {
			/// <summary>
			/// Owning control, used to repaint and to raise its events.
			/// </summary>
			YoList list;

			public ItemHolder(YoList list)
			{
				this.list = list;
			}

			private ArrayList Items = new ArrayList();

			/// <summary>
			/// Adds an Item to the List.
			/// </summary>
			/// <param name="item"></param>
			public void Add(object item)
			{
				Items.Add(item);
				// ItemAdded fires before the repaint; selection and window are untouched.
				list.RaiseItemAdded(new EventArgs());
				list.Invalidate();
			}

			/// <summary>
			/// The Number of Items in the List.
			/// </summary>
			public int Count
			{
				get {return Items.Count;}
			}

			/// <summary> The Item at a particular Index in the list.</summary>
			public object this [int index]
			{
				get {if(index < 0)
						return null;
					// Negative indexes give null; indexes at or past Count throw
					// ArgumentOutOfRangeException from ArrayList.
					return Items[index];}
				set {Items[index] = value;}
			}

			/// <summary>
			/// Removes all Items from the List.
			/// </summary>
			public void Clear()
			{
				Items.Clear();
				// The window goes back to the top; the WinStart setter refuses every value while
				// the list is empty.
				list._WinStart = 0;
				// Runs after the items are gone: with Count 0 the bound check lets -1 through, and
				// SelectedIndexChanged fires only if something was selected.
				list.SelectedIndex = -1;
				list.Invalidate();
				// Cleared is raised last, after the selection change.
				list.RaiseCleared(new EventArgs());
			}

			/// <summary>
			/// Removes an Item at a given index.
			/// </summary>
			/// <param name="index">The Index of the Item to be Removed.</param>
			public void RemoveAt(int index)
			{
				Items.RemoveAt(index);
				// A selection past the new end moves to the last item (-1 once empty); the setter
				// scrolls the window to it.
				if (list.SelectedIndex >= Items.Count)
					list.SelectedIndex = Items.Count - 1;
				list.Invalidate();
			}

			/// <summary>
			/// Gets an IEnumerator interface to enumerate through the Items of the List.
			/// </summary>
			/// <returns>An IEnumerator interface.</returns>
			public System.Collections.IEnumerator GetEnumerator()
			{
				// This public GetEnumerator lets foreach walk an ItemHolder without it
				// implementing IEnumerable.
				return Items.GetEnumerator();
			}
		}
	}
}
