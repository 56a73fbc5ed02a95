using UnityEngine;
using System.Collections;
using System.Collections.Generic;

static class SpecialOffers
{
    static char lineSeperater = '\n'; // It defines line seperate character
    static char fieldSeperator = ';'; // It defines filed seperate character
    /// <summary>
    /// Reads the Resources text asset "Offers". The first line holds field names and is skipped,
    /// and blank lines are ignored. Each other line is "level;text", so "3;Double coins" gives
    /// OfferLvl 3 and OfferStr "Double coins". A line with fewer than two fields or a non-integer
    /// level throws.
    /// </summary>
    public static List<Hashtable> readOffers()
    {
        List<Hashtable> res = new List<Hashtable>();
        TextAsset offersData = (TextAsset)Resources.Load("Offers", typeof(TextAsset));
        string[] data = offersData.text.Split(new char[] { lineSeperater });

        int i = 0;
        foreach (string line in data)
        {
            if (i > 0 && line.Trim().Length > 0)
            { // здесь i > 0 обозначает что первую строку мы пропускаем так как в ней хранятся названия полей
                string[] row = line.Split(new char[] { fieldSeperator });
                res.Add(new Hashtable() { { "OfferLvl", int.Parse(row[0]) }, { "OfferStr", row[1] } });
              
            }
            i++;
        }

        return res;
    }
}
