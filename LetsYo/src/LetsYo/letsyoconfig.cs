/*
 * Holds the player's settings as public static fields with built-in defaults, and overwrites them
 * from key=value text files when loadDefaults runs. loadKeyValPair fills one Hashtable per source
 * with lower-cased keys and values: progTable from the program settings files, and themetable from
 * the current theme's ThemeSettings.ini. ThemeDir finds that theme's folder from the theme key in
 * progTable. The load helpers then look up each field's lower-cased name and parse the text
 * through setNumber, setBoolValFor, setString, setColorFor or setFontFor, keeping the default when
 * a key is missing. The isSupported methods test a file name's extension against comma-separated
 * lists that the settings can replace.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;

using System.IO;
using DirectShowLib;
using System.Drawing.Drawing2D;

namespace LetsYo
{
    public class LetsYoConfig
    {
        /// <summary>
        /// Keyed by lower-cased setting name with lower-cased string values. It is filled only by
        /// loadDefaults from the theme file and read by loadColors, setGradientMode, loadFonts and
        /// loadBooleanVals.
        /// </summary>
        static Hashtable themetable = new Hashtable();
        /// <summary>
        /// Has the same form and is filled from Settings.ini and then SavedSettings.ini. It is read
        /// by ThemeDir and loadProgSettings.
        /// </summary>
        static Hashtable progTable = new Hashtable();

        public static Color MainFormBackColor = Color.Black;
        public static string ContactInfo = "Please write to me at: player.support@mail.example";
        public static string SplashFileName = "Splash.png";

        public static string timeFontName = "Verdana";
        public static string TimeSeparator = ":";
        public static string mainInfoFontName = "Verdana";

        public static string DatabasePath = ".\\Database\\";

        public static string DataPath { get { return @".\Data\"; } }
        /// <summary>
        /// Order matters here. progTable must be loaded first because ThemeDir reads its theme key
        /// to locate ThemeSettings.ini, and themetable must be filled before loadColors, loadFonts
        /// and loadBooleanVals read it. Neither table is cleared in this class, so a second call
        /// layers new entries over the old ones.
        /// </summary>
        public static void loadDefaults()
        {            
            loadKeyValPair(progTable, DataPath + "\\Settings.ini");
            // Both files feed one table, so a key in SavedSettings.ini replaces the value read
            // from Settings.ini.
            loadKeyValPair(progTable, DataPath + "\\SavedSettings.ini");
            loadProgSettings();
            loadKeyValPair(themetable, ThemeDir + @"\ThemeSettings.ini");
            loadColors();
            loadFonts();
            loadBooleanVals();         
        }
        public static string audioFilePath = DataPath + "AudioDirs.ini";
        public static string videoFilePath = DataPath + "VideoDirs.ini";
        public static string movieFilePath = DataPath + "MovieDirs.ini";
        public static string CategoriesFileName = DataPath + "Categories.txt";
        public static string PlaylistFileName = DataPath + "Playlist.txt";
        public static string DatabaseFileName = DatabasePath + "letsyodb.s3db";
        public static string SettingsPath = @".\Themes\" + ThemeDir;
        /// <summary>
        /// Built from progTable on every read, e.g. theme=dark gives .\Themes\dark\, with the name
        /// lower-cased by loadKeyValPair. Without a theme key, including before loadDefaults, it
        /// returns an empty string.
        /// </summary>
        public static string ThemeDir
        {
            get
            {
                object val = progTable["Theme".ToLower()];
                if (val != null)
                    return @".\Themes\" + val.ToString() + @"\";
                else
                    return "";
            }
        }
        /// <summary>
        /// Each image path is appended to ThemeDir when read, so it follows whatever theme key
        /// progTable holds at that moment.
        /// </summary>
        public static string HomeImage { get { return ThemeDir + @"\HomeImage.jpg"; } }
        public static string PlaylistPanelImageName { get { return ThemeDir + @"\PlaylistPanelImage.jpg"; } }
        public static string FileBrowserPanelImage { get { return ThemeDir + @"\FileBrowserPanelImage.jpg"; } }
        public static string MediaLibraryPanelImage { get { return ThemeDir + @"\MediaLibraryPanelImage.jpg"; } }
        public static System.Threading.ThreadPriority DBUpdatePriority = System.Threading.ThreadPriority.Lowest;
        public static bool UpdateDatabase = false;
        public static bool ShowAllFiles = false;

        public static bool PlaylistShuffle = false;
        public static bool PlaylistLooping = true;
        public static bool PlaylistAutoAdvance = true;


        public static float Volume = 0.8F;
        public static int SeekTime = 15;
        public static int SeekBarType = 0;
        public static bool ShowImages = true;
        public static bool AutoChangeImages = true;
        public static bool ShowRemainingTime = true;
        

        public static bool Recurse = false;

        public static int StartUpIndex = 2;

        /// <summary>
        /// Each read loads a new Image from DefaultImageName, or returns a blank 20 by 20 bitmap
        /// when that file does not exist.
        /// </summary>
        public static Image DefaultImage
        {
            get
            {
                if (!File.Exists(DefaultImageName))
                    return new Bitmap(20, 20);
                else
                    return Image.FromFile(DefaultImageName);
            }
        }

        public static bool AllowSingleInstanceOnly = false;
        public static int SaveForResumeDuration = 420;//7 Mins
        public static string DefaultImageName= "LetsYo.png";
        public static int ImageChangeTimeOut = 5 * 1000;
        
        public static Size MessageSize = new Size(220, 50);
        public static Font MessageFont = new Font("Verdana", 30);

        public static Color MessageBackColor = Color.Black;
        public static Color MessageForeColor = Color.Peru;
        public static Color SeekSelectColor = Color.Pink;
        public static Color SeekDeselectColor = Color.DodgerBlue;

        public static int MessageTimeout = 2000;
        public static int MessageScrollSpeed = 35;

        public static Color MessageGradientColor2 = Color.Gray;
        public static Color MessageGradientColor1 = Color.Black;
        public static LinearGradientMode MessageGradientMode = LinearGradientMode.Vertical;

        public static bool MessageShowShadow = false;

        public static Color ShortCutButtonShineColor = Color.Red;
        public static Font ButtonFont = new Font("Verdana", 20);
        public static Color ButtonForeColor = Color.Peru;
        public static Color ButtonBackColor = Color.Black;
        public static Color ButtonShineColor = Color.Gray;

        public static Color ButtonGlowColor = Color.Red;

        public static Color ToggleOffColor = Color.Gray;
        public static Color ToggleOnColor = Color.Cyan;

        public static Color MediaButtonStartColor = Color.Peru;
        public static Color MediaButtonEndColor = Color.Peru;

        public static Color MediaBackStartColor = Color.Black;
        public static Color MediaBackEndColor = Color.Black;
        

        /// <summary>
        /// Color is a value type, so this copies Black at class start-up. A theme's
        /// MainFormBackColor, set later by loadColors, does not reach DisplayBackColor,
        /// listBackColor or DisplayPanelBackColor; each of these reads its own key.
        /// </summary>
        public static Color DisplayBackColor = MainFormBackColor;
        public static BorderStyle DisplayBorderStyle = BorderStyle.None;

        public static Font listFont = new Font("Arial", 25.0f, FontStyle.Bold);
        public static Color listForeColor = Color.Peru;

        public static Color listBackColor = MainFormBackColor;
        public static int listBackTransparency = 0;
        public static LinearGradientMode ListGradientMode = LinearGradientMode.Vertical;
        
        public static Color ListItemSelectStartColor = Color.Red;
        public static Color ListItemSelectEndColor = Color.Black;
        public static int ListSelectStartTransparency = 200;
        public static int ListSelectEndTransparency = 100;

        public static Color ListItemDeSelectStartColor = Color.Black;
        public static Color ListItemDeSelectEndColor = Color.Red;
        public static int ListDeSelectStartTransparency = 200;
        public static int ListDeSelectEndTransparency = 100;
        

        public static Color DisplayPanelBackColor = MainFormBackColor;
        public static Color optionBackColor = Color.FromArgb(4, 60, 55);

        public static bool titleShowShadow = true;
        public static Color titleForeColor = Color.Peru;
        public static Color titleGradientColor1 = Color.Gray;
        public static Color titleGradientColor2 = Color.Black;
        public static string titleFontName = "Verdana";
        public static string infoFontName = "Verdana";
        public static Color infoBackColor = Color.Black;
        public static Color CurrentPositionColor = Color.DarkCyan;

        public static Color infoForeColor = Color.Peru;
        public static Color infoGradientColor1 = Color.Black;
        public static Color infoGradientColor2 = Color.Gray;
        public static bool infoShowShadow = true;

        /// <summary>
        /// Each list is comma-separated and lower-case, with every entry starting with a dot.
        /// FileInList removes spaces from it but compares it case-sensitively against the
        /// lower-cased extension.
        /// </summary>
        public static string VideoFiles = ".mpg,.mpeg,.avi,.divx,.flv,.wmv,.asf,.3gp,.m2v,.mov,.mp4,.m4v,.xvid,.dat";
        public static string AudioFiles = ".mp3,.wav,.wma,.ogg,.wv,.flac,.au,.aiff,.m4a,.ape,.gsm,.aac,.mpc,.mp2,.rm,.ra,.mid,.midi";
        public static string ImageFiles = ".jpg,.jpeg,.bmp,.png,.gif,.tga,.tiff";

        /// <summary>
        /// Blank or null names and names without a dot return false. The extension runs from the
        /// last dot, e.g. "A.Song.MP3" gives ".mp3", and that must match a whole entry of the list.
        /// </summary>
        private static bool FileInList(string fname, string extList)
        {
            if (fname == null || fname == string.Empty || fname.Trim().Length == 0)
                return false;
            fname = fname.ToLower();
            int lastIndex = fname.LastIndexOf('.');
            if (lastIndex == -1)
                return false;
            string ext = fname.Substring(lastIndex);
            // Commas are added around both the list and the extension so that only whole entries
            // match. For example, ".mp" is not found in ",.mp3,", while ".mp3" is.
            if (("," + extList.Replace(" ", "") + ",").Contains("," + ext + ","))
                return true;
            return false;
        }
        public static bool isVideoFile(string fname)
        {
            return FileInList(fname, VideoFiles);
        }
        public static bool isAudioFile(string fname)
        {
            return FileInList(fname, AudioFiles);
        }
        /// <summary>
        /// Gives the same answer as isAudioFile; the Supported form adds no further check.
        /// </summary>
        public static bool isSupportedAudioFile(string fname)
        {
            return isAudioFile(fname);
        }
        public static bool isSupportedVideoFile(string fname)
        {
            return isVideoFile(fname);
        }
        public static bool isSupportedImageFile(string fname)
        {
            return FileInList(fname, ImageFiles);
        }
        /// <summary>
        /// True when any of the three lists holds the extension, so image files count as supported
        /// alongside audio and video.
        /// </summary>
        public static bool isSupportedFile(string fname)
        {
            return isSupportedAudioFile(fname) || isSupportedVideoFile(fname) || isSupportedImageFile(fname);
        }
        #region loadHelpers
        /// <summary>
        /// A missing file is only logged. A failure to open returns quietly, and a failure while
        /// reading stops the loop, though entries read before it stay in htable. Blank lines and
        /// lines whose trimmed text starts with // are skipped.
        /// </summary>
        public static void loadKeyValPair(Hashtable htable, string fileName)
        {
            if (File.Exists(fileName))
            {
                StreamReader sr = null;
                try
                {
                    sr = File.OpenText(fileName);
                }
                catch (Exception ){ return; }
                if (sr == null) return;
                string line;
                string[] entries;

                try
                {
                    while (!sr.EndOfStream)
                    {
                        line = sr.ReadLine();
                        if (line.Trim().Length == 0)
                            continue;
                        if (line.Trim().StartsWith("//"))
                            continue;

                        // The whole line is lower-cased, so values lose their case as well as
                        // keys, e.g. Theme=Dark stores theme=dark. Every lookup in this class
                        // therefore lower-cases its key name.
                        line = line.ToLower();
                        // A non-blank line without '=' gives two null entries and is skipped. A key
                        // read again replaces the earlier value.
                        entries = separateKeyVal(line);
                        if (entries != null && entries.Length > 1 && entries[0] != null)
                            htable[entries[0].Trim()] = entries[1].Trim();
                    }
                }
                catch (Exception exc)
                {
                    Console.WriteLine("Caught Reading into Playlist " + exc);
                }

                try
                {
                    // Closing has its own try so that a failure there is logged without leaving
                    // the method by exception.
                    sr.Close();
                }
                catch (Exception exc)
                {
                    Console.WriteLine("Caught Closing " + exc);
                }
            }
            else
                Console.WriteLine("Cannot Find " + fileName);
        }
        /// <summary>
        /// Splits at the first '=' only, so "a = b = c" gives "a" and "b = c", with both halves
        /// trimmed. Null or blank input returns null. A line such as "=x" gives an empty key rather
        /// than null, so loadKeyValPair stores it under "".
        /// </summary>
        public static string[] separateKeyVal(string entry)
        {
            if (entry == null || entry.Trim().Length == 0)
                return null;
            string[] res = new string[2];
            for (int i = 0; i < entry.Length; i++)
            {
                if (entry[i] == '=')
                {
                    //remember trim the result
                    res[0] = entry.Substring(0, i).Trim();
                    res[1] = entry.Substring(i + 1, entry.Length - i - 1).Trim();
                    break;
                }
            }
            return res;
        }
        #endregion

        #region UtilityMethods
        /// <summary>
        /// A missing or blank value keeps the current colour. Any other value replaces it, and a
        /// value that getColorForStr cannot read replaces it with Black rather than keeping the
        /// default.
        /// </summary>
        private static void setColorFor(ref Color clr, object obj)
        {
            if (obj != null)
            {
                string str = obj.ToString();
                if (str.Trim().Length == 0)
                    return;
                clr = getColorForStr(str);
            }
        }
        /// <summary>
        /// One part is taken as a colour name and three or more as r,g,b with extras ignored, e.g.
        /// "4,60,55". Two parts leave Black; a non-number or a component FromArgb rejects shows a
        /// warning and leaves Black.
        /// </summary>
        private static Color getColorForStr(string strColor)
        {
            Color clr = Color.Black;
            try
            {
                string[] parts = strColor.Split(new char[] { ',' });
                if (parts != null)
                {
                    try
                    {
                        if (parts.Length == 1)
                        {
                            clr = Color.FromName(parts[0].Trim());
                        }
                        if (parts.Length >= 3)
                        {
                            // Parts are not trimmed before parsing, but int.Parse accepts
                            // surrounding spaces, so "4, 60, 55" still parses.
                            int r = int.Parse(parts[0]);
                            int g = int.Parse(parts[1]);
                            int b = int.Parse(parts[2]);
                            clr = Color.FromArgb(r, g, b);
                        }
                    }
                    catch (Exception )
                    {
                        // Passed on, so the warning below names the colour.
                        throw;
                    }
                }
            }
            catch (Exception )
            {
                Console.WriteLine("Cannot Create Color from " + strColor + "\nPlease Check Name/Values");
                MessageBox.Show("Cannot Create Color from " + strColor + "\nPlease Check Name/Values");
            }
            return clr;
        }
        /// <summary>
        /// Each field keeps its built-in default unless the theme names it, and key names are
        /// lower-cased to match loadKeyValPair. The list gradient mode and the four list
        /// transparencies are read here too, as numbers through setGradientMode and setNumber.
        /// </summary>
        private static void loadColors()
        {
            setColorFor(ref MainFormBackColor, themetable["MainFormBackColor".ToLower()]);

            setColorFor(ref DisplayBackColor, themetable["DisplayBackColor".ToLower()]);            

            setColorFor(ref MessageForeColor, themetable["MessageForeColor".ToLower()]);
            setColorFor(ref MessageBackColor, themetable["MessageBackColor".ToLower()]);
            setColorFor(ref SeekSelectColor, themetable["SeekSelectColor".ToLower()]);
            setColorFor(ref SeekDeselectColor, themetable["SeekDeselectColor".ToLower()]);
            setColorFor(ref MessageGradientColor1, themetable["MessageGradientColor1".ToLower()]);
            setColorFor(ref MessageGradientColor2, themetable["MessageGradientColor2".ToLower()]);
            setColorFor(ref DisplayPanelBackColor, themetable["DisplayPanelBackColor".ToLower()]);
            setColorFor(ref titleForeColor, themetable["titleForeColor".ToLower()]);
            setColorFor(ref titleGradientColor1, themetable["titleGradientColor1".ToLower()]);
            setColorFor(ref titleGradientColor2, themetable["titleGradientColor2".ToLower()]);
            setColorFor(ref infoBackColor, themetable["infoBackColor".ToLower()]);
            setColorFor(ref infoForeColor, themetable["infoForeColor".ToLower()]);
            setColorFor(ref CurrentPositionColor, themetable["CurrentPositionColor".ToLower()]);
            setColorFor(ref infoGradientColor1, themetable["infoGradientColor1".ToLower()]);
            setColorFor(ref infoGradientColor2, themetable["infoGradientColor2".ToLower()]);
            setColorFor(ref listForeColor, themetable["listForeColor".ToLower()]);
            setColorFor(ref listBackColor, themetable["listBackColor".ToLower()]);
            
            setGradientMode();

            setColorFor(ref ListItemSelectStartColor, themetable["ListItemSelectStartColor".ToLower()]);
            setColorFor(ref ListItemSelectEndColor, themetable["ListItemSelectEndColor".ToLower()]);
            setNumber(ref ListSelectStartTransparency, themetable["ListSelectStartTransparency".ToLower()]);
            setNumber(ref ListSelectEndTransparency, themetable["ListSelectEndTransparency".ToLower()]);

            setColorFor(ref ListItemDeSelectStartColor, themetable["ListItemDeSelectStartColor".ToLower()]);
            setColorFor(ref ListItemDeSelectEndColor, themetable["ListItemDeSelectEndColor".ToLower()]);
            setNumber(ref ListDeSelectStartTransparency, themetable["ListDeSelectStartTransparency".ToLower()]);
            setNumber(ref ListDeSelectEndTransparency, themetable["ListDeSelectEndTransparency".ToLower()]);
            
            
            setColorFor(ref ButtonForeColor, themetable["ButtonForeColor".ToLower()]);
            setColorFor(ref ButtonBackColor, themetable["ButtonBackColor".ToLower()]);
            setColorFor(ref ToggleOffColor, themetable["ToggleOffColor".ToLower()]);
            setColorFor(ref ToggleOnColor, themetable["ToggleOnColor".ToLower()]);
            setColorFor(ref MediaButtonStartColor, themetable["MediaButtonStartColor".ToLower()]);
            
            setColorFor(ref MediaButtonEndColor, themetable["MediaButtonEndColor".ToLower()]);
            setColorFor(ref MediaBackStartColor, themetable["MediaBackStartColor".ToLower()]);
            setColorFor(ref MediaBackEndColor, themetable["MediaBackEndColor".ToLower()]);
            

            setColorFor(ref ButtonShineColor, themetable["ButtonShineColor".ToLower()]);
            setColorFor(ref ButtonGlowColor, themetable["ButtonGlowColor".ToLower()]);
            setColorFor(ref ShortCutButtonShineColor, themetable["ShortCutButtonShineColor".ToLower()]);
        }
        private static void setGradientMode()
        {
            // val starts at -1 so that a missing or unparsable key falls to the default branch.
            // For example, 2 gives Horizontal, while 7 or no key gives Vertical, the same as 3.
            int val = -1;
            setNumber(ref val, themetable["ListGradientMode".ToLower()]);
            switch (val)
            {
                case 0: ListGradientMode = LinearGradientMode.BackwardDiagonal; break;                
                case 1: ListGradientMode = LinearGradientMode.ForwardDiagonal; break;
                case 2: ListGradientMode = LinearGradientMode.Horizontal; break;
                case 3: ListGradientMode = LinearGradientMode.Vertical; break;
                default: ListGradientMode = LinearGradientMode.Vertical; break;
            }
        }
        //fontname,fontsize,fontstyle
        private static Font getFontFor(string fontSpec)
        {
            // Stays Arial 20 when the spec has one part, when the size is not a whole number such
            // as "12.5", or when any step throws, since the empty catch keeps fnt. Two parts give
            // a name and a size. A third part is searched for style words, so "arial,14,bold
            // italic" gives Bold and Italic; any parts after the third are ignored.
            Font fnt = new Font("Arial",20.0F);
            try
            {
                string[] parts = fontSpec.Split(new char[] { ',' });
                if (parts != null)
                {
                    if (parts.Length == 2)
                    {
                        string fontName = parts[0].Trim();
                        int fsize = int.Parse(parts[1].Trim());
                        fnt = new Font(fontName, fsize);
                    }
                    if (parts.Length > 2)
                    {
                        string fontName = parts[0].Trim();
                        int fsize = int.Parse(parts[1].Trim());
                        FontStyle fstyle = FontStyle.Regular;
                        if (parts[2].Trim().ToLower().Contains("bold"))
                            fstyle |= FontStyle.Bold;
                        if (parts[2].Trim().ToLower().Contains("italic"))
                            fstyle |= FontStyle.Italic;
                        if (parts[2].Trim().ToLower().Contains("underline"))
                            fstyle |= FontStyle.Underline;
                        if (parts[2].Trim().ToLower().Contains("strikeout"))
                            fstyle |= FontStyle.Strikeout;

                        fnt = new Font(fontName, fsize, fstyle);
                    }                    
                }
            }
            catch(Exception){
            }
            return fnt;
        }
        /// <summary>
        /// A missing or blank value keeps the current font. Any other value replaces it, even when
        /// getFontFor falls back to Arial 20.
        /// </summary>
        private static void setFontFor(ref Font font, object obj)
        {
            if (obj != null)
            {
                string str = obj.ToString();
                if (str.Trim().Length == 0)
                    return;
                font = getFontFor(str);
            }
        }
        /// <summary>
        /// Only listFont and ButtonFont are built as Font objects. The other four entries are
        /// stored as plain name strings, lower-cased by the loader.
        /// </summary>
        private static void loadFonts()
        {
            setFontFor(ref listFont, themetable["listFont".ToLower()]);
            setFontFor(ref ButtonFont, themetable["ButtonFont".ToLower()]);
            setString(ref titleFontName, themetable["titleFontName".ToLower()]);
            setString(ref infoFontName, themetable["infoFontName".ToLower()]);
            setString(ref timeFontName, themetable["timeFontName".ToLower()]);
            setString(ref mainInfoFontName, themetable["mainInfoFontName".ToLower()]);
        }
        private static void loadBooleanVals()
        {
            setBoolValFor(ref MessageShowShadow, themetable["MessageShowShadow".ToLower()]);
            setBoolValFor(ref titleShowShadow, themetable["titleShowShadow".ToLower()]);
            setBoolValFor(ref infoShowShadow, themetable["infoShowShadow".ToLower()]);
        }
        /// <summary>
        /// A missing key or an unrecognised word keeps the current value, so a field default of
        /// true (e.g. PlaylistLooping, ShowImages) stays true.
        /// </summary>
        private static void setBoolValFor(ref bool val, object obj)
        {
            if (obj != null)
            {
                string strval = obj.ToString().Trim().ToLower();
                // Matching happens after trimming and lower-casing. A word such as "on" or a
                // number such as "2" is not recognised.
                if (strval.Equals("true") || strval.Equals("1") || strval.Equals("yes"))
                    val = true;
                else if (strval.Equals("false") || strval.Equals("0") || strval.Equals("no"))
                    val = false;
            }
        }
        /// <summary>
        /// Any present value replaces the field, even an empty one. For example, the line
        /// videofiles= stores "", and FileInList then matches no video file because ",," does not
        /// contain ",.mp4,".
        /// </summary>
        private static void setString(ref string val, object obj)
        {
            if (obj != null)
                val = obj.ToString();
        }
        /// <summary>
        /// A value that int.Parse rejects, such as "1.5", is logged as Improper, and the field
        /// keeps its value.
        /// </summary>
        private static void setNumber(ref int num, object obj)
        {
            if (obj != null)
            {
                try
                {
                    num = int.Parse(obj.ToString());
                }
                catch (Exception)
                {
                    Console.WriteLine("Improper " + obj);
                }
            }
        }
        /// <summary>
        /// Reads only progTable, so it must run after both settings files are loaded; theme keys
        /// are not seen here.
        /// </summary>
        private static void loadProgSettings()
        {
            object val;

            setNumber(ref StartUpIndex, progTable["StartUpIndex".ToLower()]);
            setNumber(ref SeekBarType, progTable["SeekBarType".ToLower()]);
            setNumber(ref SeekTime, progTable["SeekTime".ToLower()]);
            setBoolValFor(ref PlaylistShuffle, progTable["Playlistshuffle".ToLower()]);
            setBoolValFor(ref PlaylistLooping, progTable["PlaylistLooping".ToLower()]);
            setBoolValFor(ref PlaylistAutoAdvance, progTable["PlaylistAutoAdvance".ToLower()]);
            setBoolValFor(ref Recurse, progTable["recurse".ToLower()]);
            setBoolValFor(ref ShowRemainingTime, progTable["ShowRemainingTime".ToLower()]);
            setBoolValFor(ref AutoChangeImages, progTable["AutoChangeImages".ToLower()]);
            setBoolValFor(ref AllowSingleInstanceOnly, progTable["AllowSingleInstanceOnly".ToLower()]);
            setBoolValFor(ref ShowImages, progTable["ShowImages".ToLower()]);
            setBoolValFor(ref UpdateDatabase, progTable["UpdateDatabase".ToLower()]);
            setBoolValFor(ref ShowAllFiles, progTable["ShowAllFiles".ToLower()]);

            
            val = progTable["Volume".ToLower()];
            if (val != null)
            {
                float vol = Volume;
                try
                {
                    // The value is read as a whole percentage and scaled to the 0 to 1 range, e.g.
                    // 80 gives 0.8. A result below 0 or above 1, such as from -5 or 150, is set to
                    // 1. A non-integer such as 80.5 makes int.Parse throw, and Volume keeps its
                    // value.
                    vol = int.Parse(val.ToString());
                    vol /= 100;
                    if (vol < 0.0 || vol > 1)
                        vol = 1;
                    Volume = vol;
                }
                catch (Exception ){ }
            }
            setNumber(ref MessageTimeout, progTable["MessageTimeOut".ToLower()]);
            setNumber(ref MessageScrollSpeed, progTable["MessageScrollSpeed".ToLower()]);
            setNumber(ref ImageChangeTimeOut, progTable["ImageChangeTimeOut".ToLower()]);
            setNumber(ref SaveForResumeDuration, progTable["SaveForResumeDuration".ToLower()]);

            // These replace the extension lists used by isVideoFile, isAudioFile and
            // isSupportedImageFile. The values arrive lower-cased from loadKeyValPair, which
            // FileInList's case-sensitive comparison relies on.
            setString(ref VideoFiles, progTable["VideoFiles".ToLower()]);
            setString(ref AudioFiles, progTable["AudioFiles".ToLower()]);
            setString(ref ImageFiles, progTable["ImageFiles".ToLower()]);
        }
        #endregion
        }
}
