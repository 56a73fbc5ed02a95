using UnityEngine;

class GameColors
{
    /// <summary>
    /// Needs at least eight hex digits: shorter input makes Substring throw, a non-hex pair makes
    /// int.Parse throw, and characters past eight are ignored.
    /// </summary>
    public static Color getColorFromHexStr(string str)
    {
        // Hex strings are from most significant to least significant pair of bits (going left to right).
        // The string holds four pairs: red, green, blue and alpha, e.g. "FF0000FF" - opaque red
        string[] values = new string[] {
            str.Substring(0, 2),
            str.Substring(2, 2),
            str.Substring(4, 2),
            str.Substring(6, 2)
        };

        // Unity color values are based on 0 to 1.0 scale (not on 0 to 255 scale)
        int cr = int.Parse(values[0], System.Globalization.NumberStyles.HexNumber);
        int cg = int.Parse(values[1], System.Globalization.NumberStyles.HexNumber);
        int cb = int.Parse(values[2], System.Globalization.NumberStyles.HexNumber);
        int ca = int.Parse(values[3], System.Globalization.NumberStyles.HexNumber);

        // Dividing by 255f, not 255, avoids integer division; e.g. "80" is 128, giving about
        // 0.502.
        Color clr = new Color(cr / 255f, cg / 255f, cb / 255f, ca / 255f);
        return clr;
    }

    public static string Chest_ReadyToOpen = "FD9E29FF";
    public static string Chest_ReadyToBuy = "4758AF87";
    public static string Chest_InProgress = "4758AF87";
    public static string Chest_Pressed = "FFFFFFAA";
}
