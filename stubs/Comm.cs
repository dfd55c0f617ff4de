// Stand-in for the card reader's driver (namespace Comm) and the USB reader behind it, neither of
// which can be had here. A port is a folder that plays the reader on that port; the card on it is
// card.txt (UTF-8, each field at the fixed place ReadCardId reads), its photo photo.bmp beside it.
using System;
using System.IO;
using System.Text;

namespace Comm
{
    public enum ShengTypes
    {
        sUsb
    }

    public class Idport
    {
        public void ModeByHardface(ShengTypes type, string port)
        {
            IShengSi.Port = port;
        }
    }

    public static class IShengSi
    {
        internal static string Port;
        internal static bool Open;

        // A reader that was left open can't be opened again until it is closed.
        public static int OpenPort()
        {
            if (Open)
            {
                return 1;
            }
            Open = Directory.Exists(Port);
            return Open ? 0 : 1;
        }

        public static int GetState()
        {
            return Open ? 0 : 1;
        }

        public static int ReadCard()
        {
            string card = Path.Combine(Port, "card.txt");
            if (!Open || !File.Exists(card))
            {
                return 1;
            }
            // The driver leaves the text as UTF-16LE with no byte order mark.
            string text = File.ReadAllText(card, Encoding.UTF8);
            File.WriteAllBytes(Path.Combine(Environment.CurrentDirectory, "wz.txt"), Encoding.Unicode.GetBytes(text));
            string photo = Path.Combine(Port, "photo.bmp");
            if (File.Exists(photo))
            {
                File.Copy(photo, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZP.bmp"), true);
            }
            return 0;
        }
    }

    public static class IShengDun
    {
        public static void CloseComm()
        {
            IShengSi.Open = false;
        }
    }
}
