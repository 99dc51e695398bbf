/*
 * Answers, for one key event, whether it is the shortcut for a player command. Each static
 * predicate tests only the event's modifier flags and KeyCode and keeps no state, so callers can
 * ask them in any order. Most tests only require Control to be down and do not check Alt or Shift,
 * so Ctrl+Shift+P still counts as play.
 */
using System.Windows.Forms;

namespace LetsYo
{
    public class LetsYoKeysConfig
    {
        //Keys
        public static bool isPlayKey(KeyEventArgs ev)
        {
            if (ev.Control && ev.KeyCode == Keys.P)
                return true;
            return false;
        }
        public static bool isStopKey(KeyEventArgs ev)
        {
            if (ev.Control && ev.KeyCode == Keys.S)
                return true;
            return false;
        }

        public static bool isPauseKey(KeyEventArgs ev)
        {
            if (ev.Control && ev.KeyCode == Keys.E)
                return true;
            return false;
        }

        public static bool isFullScreenKey(KeyEventArgs ev)
        {
            // Either of two combinations matches: Ctrl+F, or Alt+Enter, with other modifiers not
            // checked in both cases.
            if ((ev.Control && ev.KeyCode == Keys.F) || (ev.Alt && ev.KeyCode == Keys.Enter))
                return true;
            return false;
        }
        public static bool isMuteKey(KeyEventArgs ev)
        {
            if (ev.Control && ev.KeyCode == Keys.M)
                return true;
            return false;
        }
        public static bool isVolUpKey(KeyEventArgs ev)
        {
            // Only a bare F9 matches. Holding Alt, Control or Shift with it returns false, unlike
            // the Control-based tests.
            if (!ev.Alt && !ev.Control && !ev.Shift)
                if (ev.KeyCode == Keys.F9)
                return true;
            return false;
        }
        public static bool isVolDownKey(KeyEventArgs ev)
        {
            // Only a bare F8 matches, by the same rule as the F9 test above.
            if (!ev.Alt && !ev.Control && !ev.Shift)
                if (ev.KeyCode == Keys.F8)
                return true;
            return false;
        }
        public static bool isVolUpKey1(KeyEventArgs ev)
        {
            // Ctrl+Q is a separate binding from the bare F9 tested by isVolUpKey, and each
            // predicate checks only its own key.
            if (ev.Control && ev.KeyCode == Keys.Q)
                return true;
            return false;
        }
        public static bool isVolDownKey1(KeyEventArgs ev)
        {
            // Ctrl+A is a separate binding from the bare F8 tested by isVolDownKey.
            if (ev.Control && ev.KeyCode == Keys.A)
                return true;
            return false;
        }

        public static bool isNextKey(KeyEventArgs ev)
        {
            // Ctrl+N or Ctrl+Up matches; isPrevKey pairs these with Ctrl+B and Ctrl+Down.
            if ((ev.Control && ev.KeyCode == Keys.N) || (ev.Control && ev.KeyCode==Keys.Up))
                return true;
            return false;
        }
        public static bool isPrevKey(KeyEventArgs ev)
        {
            if ((ev.Control && ev.KeyCode == Keys.B) || (ev.Control && ev.KeyCode == Keys.Down))
                return true;            
            return false;
        }
        public static bool isRewindKey(KeyEventArgs ev)
        {
            // Control with the arrow keys carries track and seek commands: Up and Down in
            // isNextKey and isPrevKey, and Left and Right here and in isFastForwardKey.
            if (ev.Control && ev.KeyCode == Keys.Left)
                return true;
            return false;
        }

        public static bool isFastForwardKey(KeyEventArgs ev)
        {
            if (ev.Control && ev.KeyCode == Keys.Right)
                return true;
            return false;
        }
        public static bool isShowPlaylistKey(KeyEventArgs ev)
        {
            if (ev.Control && ev.KeyCode == Keys.L)
                return true;
            return false;
        }
        public static bool isShowOpenFileKey(KeyEventArgs ev)
        {
            if (ev.Control && ev.KeyCode == Keys.O)
                return true;
            return false;
        }
        public static bool isShowMainKey(KeyEventArgs ev)
        {
            if (ev.Control && ev.KeyCode == Keys.H)
                return true;
            return false;
        }
        public static bool isMediaLibraryKey(KeyEventArgs ev)
        {
            if (ev.Control && ev.KeyCode == Keys.J)
                return true;
            return false;
        }
        public static bool isInsertKey(KeyEventArgs ev)
        {
            if (ev.Control && ev.KeyCode == Keys.I)
                return true;
            return false;
        }

        public static bool isInfoKey(KeyEventArgs ev)
        {
            if (ev.Control && ev.KeyCode == Keys.I)
                return true;
            return false;
        }       
        public static bool isGotoTimeKey(KeyEventArgs ev)
        {
            if (ev.Control && ev.KeyCode == Keys.G)
                return true;
            return false;
        }        
        public static bool isOptionsKey(KeyEventArgs ev)
        {
            if (ev.Control && ev.KeyCode == Keys.K)
                return true;
            return false;
        }
        public static bool isUpdateKey(KeyEventArgs ev)
        {
            if (ev.Control && ev.KeyCode == Keys.U)
                return true;
            return false;
        }
        
        public static bool isAboutKey(KeyEventArgs ev)
        {
            // Only the key is tested, so F1 with any modifier held, e.g. Shift+F1, also returns
            // true.
            if (ev.KeyCode == Keys.F1)
                return true;
            return false;
        }

        public static bool isDebugKey(KeyEventArgs ev)
        {
            // Control and Alt must both be down; Ctrl+D alone returns false.
            if (ev.Control && ev.Alt && ev.KeyCode == Keys.D)
                return true;
            return false;
        }        

    }
}
