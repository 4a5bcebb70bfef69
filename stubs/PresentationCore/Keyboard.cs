// Stand-in for WPF's System.Windows.Input.Keyboard (PresentationCore), which Mono lacks: only IsKeyDown.
// It keeps the WinForms keys that are down, from the WM_KEYDOWN / WM_KEYUP messages that a message filter sees.
using System.Collections.Generic;
using System.Windows.Forms;

namespace System.Windows.Input
{
    public static class Keyboard
    {
        private static readonly HashSet<Keys> keysDown = new HashSet<Keys>();

        static Keyboard()
        {
            Application.AddMessageFilter(new KeyFilter());
        }

        public static bool IsKeyDown(Key key)
        {
            Keys winKey;
            return Enum.TryParse(key.ToString(), out winKey) && keysDown.Contains(winKey);
        }

        private class KeyFilter : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                Keys winKey = (Keys)((long)m.WParam & (long)Keys.KeyCode);
                if (m.Msg == 0x100)
                    keysDown.Add(winKey);
                else if (m.Msg == 0x101)
                    keysDown.Remove(winKey);
                return false;
            }
        }
    }
}
