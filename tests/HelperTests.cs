/*
 * Exercises static helpers and small components directly, without Launch: offer parsing, a
 * position saver per screen type, slot swapping in a Weapons asset, easing curves, string parsing,
 * signature checks, encrypted prefs, hex colors and Size arithmetic. Each test builds its own
 * objects, pokes private state through Set and reads back plain values. The tests share only the
 * prefs store and the log kept by GameTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using EasyButtons;
using UnityEngine;
using Xunit;

/// <summary>The helpers and the rules under the menu; engine objects and prefs, no game start.</summary>
public class HelperTests : GameTest
{
    [Fact]
    public void HelpersReadOffersScaleFactorFixPositionsTransferWeaponsAndRunEditorButtons()
    {
        // readOffers yields three hashtables, with the level stored as an int and the offer
        // contents as one pipe-joined string.
        List<System.Collections.Hashtable> offers = SpecialOffers.readOffers();
        Assert.Equal(3, offers.Count);
        Assert.Equal(1, offers[0]["OfferLvl"]);
        Assert.Equal("coin-6000|box-3", offers[2]["OfferStr"]);
        Assert.Equal(1f, DeviceInfo.screenScaleFactor);

        var fixedNode = new GameObject("Fixed", typeof(RectTransform));
        var rt = (RectTransform)fixedNode.transform;
        var fix = fixedNode.AddComponent<iPhoneXFix>();
        // Set replaces the component's object list, so it tracks only this one RectTransform.
        Set(fix, "objects", new[] { new iPhoneXFixObjects { rt = rt } });
        rt.anchoredPosition = new Vector2(1, 2);
        // SaveForNormal stores (1,2) and SaveForIphoneX stores (3,4). Each Show call then restores
        // the matching stored position, wherever the node currently sits.
        fix.SaveForNormal();
        rt.anchoredPosition = new Vector2(3, 4);
        fix.SaveForIphoneX();
        fix.ShowForNormal();
        Assert.Equal(new Vector2(1, 2), rt.anchoredPosition);
        fix.ShowForIphoneXl();
        Assert.Equal(new Vector2(3, 4), rt.anchoredPosition);

        var weapons = ScriptableObject.CreateInstance<Weapons>();
        var knives = new[] { new WeaponSettings { name = "a" }, new WeaponSettings { name = "b" }, new WeaponSettings { name = "c" } };
        // Cloning leaves knives untouched, so the expected order can name the original objects.
        // Transfer with from 0 and to 2 swaps the two ends, turning a,b,c into c,b,a.
        weapons.arrows = (WeaponSettings[])knives.Clone();
        Set(weapons, "from", 0);
        Set(weapons, "to", 2);
        weapons.Transfer();
        Assert.Equal(new[] { knives[2], knives[1], knives[0] }, weapons.arrows);

        // SayMyName logs the GameObject's name, which appears in the shared log.
        new GameObject("Example", typeof(ButtonsExample)).GetComponent<ButtonsExample>().SayMyName();
        Assert.Equal(new[] { "Example" }, log);
    }

    /// <summary>
    /// Ease wraps a one-off Easing, so each case can vary the curve kind, the graph and the rate.
    /// </summary>
    static float Ease(float factor, EaseAnimator2D ease, Graph graph, float rate = 2) =>
        Animator2d.ProgressFactorWithTime(factor, new Easing(ease, graph, rate));

    [Fact]
    public void EasingCurvesFollowTheirGraphAndEaseInOutJoinsTwoHalves()
    {
        const EaseAnimator2D In = EaseAnimator2D.EaseIn, Out = EaseAnimator2D.EaseOut, InOut = EaseAnimator2D.EaseInOut;
        // At 0.5 the expected values fit these formulas: Normal gives 1 − 0.5² = 0.75 in and 0.5²
        // = 0.25 out. Sqrt gives √0.5 ≈ 0.7071 and 1 − √0.5. Circle gives √0.75 ≈ 0.8660 and 1 −
        // √0.75.
        foreach (var (graph, easeIn, easeOut, inOutQuarter) in new[] { (Graph.Normal, 0.75f, 0.25f, 0.125f),
            (Graph.Sqrt, 0.7071f, 0.2929f, 0.1464f), (Graph.Circle, 0.8660f, 0.1340f, 0.0670f) })
        {
            Assert.Equal(easeIn, Ease(0.5f, In, graph), 4);
            Assert.Equal(easeOut, Ease(0.5f, Out, graph), 4);
            // EaseInOut's first half is the out curve compressed by half. At 0.25 it gives half of
            // out(0.5), for example 0.25 / 2 = 0.125 for Normal. The second half mirrors it, so
            // 0.75 gives 1 − 0.125.
            Assert.Equal(inOutQuarter, Ease(0.25f, InOut, graph), 4);
            Assert.Equal(1 - inOutQuarter, Ease(0.75f, InOut, graph), 4);
        }
        foreach (Graph graph in new[] { Graph.Normal, Graph.Sqrt, Graph.Circle })
            foreach (EaseAnimator2D ease in new[] { In, Out, InOut })
            {
                // Every curve keeps its ends at 0 and 1, and rate 1 turns each one into the
                // identity, so 0.3 stays 0.3.
                Assert.Equal(0f, Ease(0, ease, graph), 4);
                Assert.Equal(1f, Ease(1, ease, graph), 4);
                Assert.Equal(0.3f, Ease(0.3f, ease, graph, 1), 4);
            }

        Assert.Equal(Graph.Normal, Easing.easeIn.graph);
        // The shared presets behave as rate 2: 0.7 maps to 1 − 0.3² = 0.91 under easeIn and to
        // 0.7² = 0.49 under easeOut.
        Assert.Equal(0.91f, Animator2d.ProgressFactorWithTime(0.7f, Easing.easeIn), 4);
        Assert.Equal(0.49f, Animator2d.ProgressFactorWithTime(0.7f, Easing.easeOut), 4);
        Assert.Equal(0.7f, Animator2d.ProgressFactorWithTime(0.7f, Easing.linear), 4);
        Assert.Equal(0.125f, Animator2d.ProgressFactorWithTime(0.25f, Easing.easeInOut), 4);
    }

    [Fact]
    public void StringConversionsKeepALeadingSignSkipIllegalCharactersAndReadBothDecimalMarks()
    {
        // A minus counts as the sign only before any digit; all other non-digits are skipped.
        // "-1x2" therefore reads −12, while in "a1-2" the minus follows a digit and the result is
        // 12.
        Assert.Equal(-12, StringExt.ToInt("-1x2"));
        Assert.Equal(12, StringExt.ToInt("a1-2"));
        Assert.Equal(0, StringExt.ToInt("abc"));
        // Repeated leading minus signs still negate only once and spaces drop out, so the long
        // parser reaches −9876543210, beyond int range.
        Assert.Equal(-9876543210L, StringExt.ToLong("--9 876 543 210"));
        // 300 does not fit in a byte, and the expected 44 is 300 − 256.
        Assert.Equal((byte)44, StringExt.ToByte("300"));
        Assert.Equal(1.5f, StringExt.ToFloat("1.5"), 5);
        Assert.Equal(-2.25f, StringExt.ToFloat("-2,25"), 5);
        // Both point and comma act as the decimal mark, a second mark is skipped and trailing text
        // is ignored. So "3.1.4" reads 3.14 and "7 m" reads 7.
        Assert.Equal(3.14f, StringExt.ToFloat("3.1.4"), 5);
        Assert.Equal(7f, StringExt.ToFloat("7 m"), 5);
        Assert.Equal(new Vector2(1.5f, -2f), StringExt.ToVector2("1.5,-2"));
        // When the second part is missing, y stays 0.
        Assert.Equal(new Vector2(3, 0), StringExt.ToVector2("3"));
    }

    [Fact]
    public void SignaturesAreAcceptedOnlyWithAMatchingHashLine()
    {
        // Md5Sum returns the lowercase 32-character hex digest, the same form the MD5.HashData
        // call below produces.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", StringExt.Md5Sum("abc"));
        Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", StringExt.Md5Sum(""));

        const string salt = "SIGNATURE_SALT_PLACEHOLDER";
        // The expected hash covers the salt, then the kept lines joined with no separator, then
        // the salt again, all hashed as UTF-8.
        string hash = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(salt + "a=1b=2" + salt))).ToLowerInvariant();
        // Lines starting with '#' and blank lines are left out of the hash, and lines may end in
        // CRLF or LF. The timestamp line may come first or last and separates its hash with a tab
        // or a space; on a match the hash itself is returned.
        Assert.Equal(hash, StringExt.VerifySignature("a=1\r\n# comment\r\nb=2\r\ntimestamp\t" + hash));
        Assert.Equal(hash, StringExt.VerifySignature("timestamp " + hash + "\na=1\n\nb=2"));
        // A changed value, a timestamp with no hash, no timestamp line at all, empty text and null
        // each yield null.
        Assert.Null(StringExt.VerifySignature("a=1\nb=3\ntimestamp\t" + hash));
        Assert.Null(StringExt.VerifySignature("a=1\nb=2\ntimestamp"));
        Assert.Null(StringExt.VerifySignature("a=1\nb=2"));
        Assert.Null(StringExt.VerifySignature(""));
        Assert.Null(StringExt.VerifySignature(null));
    }

    /// <summary>
    /// Lists turns the nested lists into arrays so that xUnit compares their contents.
    /// </summary>
    static int[][] Lists(string key, string defaultValue) =>
        SPlayerPrefs.GetListIntArray(key, defaultValue).Select(list => list.ToArray()).ToArray();

    [Fact]
    public void SecurePrefsRoundTripEachTypeAndFallBackToDefaults()
    {
        // Each setter stores its value encrypted, so the raw "int" entry is not the text "-42".
        SPlayerPrefs.SetFloat("float", 2.5f);
        SPlayerPrefs.SetInt("int", -42);
        SPlayerPrefs.SetBool("bool", true);
        SPlayerPrefs.SetString("string", "knife, coin");
        SPlayerPrefs.SetStringArray("strings", new[] { "a", "b" });
        // The normal array is stored unencrypted, as its items joined by ';'.
        SPlayerPrefs.SetNormalStringArray("plain", new[] { "x", "y" });
        SPlayerPrefs.SetIntArray("ints", new List<int> { 1, 0, 7 });
        SPlayerPrefs.SetListIntArray("lists", new List<List<int>> { new List<int> { 1, 2 }, new List<int>(), new List<int> { 3 } });
        Assert.Equal(2.5f, SPlayerPrefs.GetFloat("float"));
        Assert.Equal(-42, SPlayerPrefs.GetInt("int"));
        Assert.NotEqual("-42", PlayerPrefs.GetString("int"));
        Assert.True(SPlayerPrefs.GetBool("bool"));
        Assert.Equal("knife, coin", SPlayerPrefs.GetString("string"));
        Assert.Equal(new[] { "a", "b" }, SPlayerPrefs.GetStringArray("strings"));
        Assert.Equal("x;y", PlayerPrefs.GetString("plain"));
        Assert.Equal(new[] { "x", "y" }, SPlayerPrefs.GetNormalStringArray("plain", ""));
        Assert.Equal(new[] { 1, 0, 7 }, SPlayerPrefs.GetIntArray("ints", "0"));
        Assert.Equal(new[] { new[] { 1, 2 }, new int[0], new[] { 3 } }, Lists("lists", ""));

        // Missing keys fall back to the default given. Array defaults are parsed with ',' between
        // ints and '|' between lists, and a string array with no default comes back as a single
        // "0".
        Assert.Equal(5, SPlayerPrefs.GetInt("missing", 5));
        Assert.Equal("none", SPlayerPrefs.GetString("missing", "none"));
        Assert.Equal(new[] { "0" }, SPlayerPrefs.GetStringArray("missing"));
        Assert.Equal(new[] { 1, 0 }, SPlayerPrefs.GetIntArray("missing", "1,0"));
        Assert.Equal(new[] { new[] { 1, 2 }, new[] { 3 } }, Lists("missing", "1,2|3"));
        Assert.Empty(SPlayerPrefs.GetListIntArray("missing", ""));

        // A raw value that does not decrypt, or a key holding another type (the "string" key read
        // as an int), also yields the default.
        PlayerPrefs.SetString("broken", "not encrypted");
        Assert.Equal(9, SPlayerPrefs.GetInt("broken", 9));
        Assert.True(SPlayerPrefs.GetBool("broken", true));
        Assert.Equal(new[] { "d" }, SPlayerPrefs.GetStringArray("broken", "d"));
        Assert.Equal(new[] { 4 }, SPlayerPrefs.GetIntArray("broken", "4"));
        Assert.Equal(new[] { new[] { 5 } }, Lists("broken", "5"));
        Assert.Equal(3, SPlayerPrefs.GetInt("string", 3));
    }

    [Fact]
    public void HexColorsReadFourPairsAndShortInputThrows()
    {
        // Only the first four hex pairs are read, so the trailing 0A is ignored. 0x80 = 128 and
        // 0x40 = 64 become channel values divided by 255.
        Color color = GameColors.getColorFromHexStr("FF8000400A");
        Assert.Equal(1f, color.r);
        Assert.Equal(128 / 255f, color.g);
        Assert.Equal(0f, color.b);
        Assert.Equal(64 / 255f, color.a);
        Assert.Equal(new Color(0, 1, 1, 0), GameColors.getColorFromHexStr("00ffff00"));
        // Six characters leave no alpha pair and throw out of range; non-hex digits throw a format
        // error.
        Assert.Throws<ArgumentOutOfRangeException>(() => GameColors.getColorFromHexStr("FF0000"));
        Assert.Throws<FormatException>(() => GameColors.getColorFromHexStr("FF00GG00"));
    }

    [Fact]
    public void SizeOperatorsWorkPerDimensionAndEqualityComparesBoth()
    {
        var a = new Size(4, 6);
        var b = new Size(1, 2);
        // Every operator works on width and height separately; multiplying or dividing by 2 scales
        // both.
        Assert.Equal(new Size(5, 8), a + b);
        Assert.Equal(new Size(3, 4), a - b);
        Assert.Equal(new Size(-4, -6), -a);
        Assert.Equal(new Size(8, 12), a * 2);
        Assert.Equal(new Size(2, 3), a / 2);
        Assert.Equal(new Size(0, 0), Size.zero);
        Assert.True(a == new Size(4, 6));
        Assert.False(a != new Size(4, 6));
        Assert.True(a != new Size(4, 5));
        Assert.True(a != new Size(3, 6));
        // Equality needs both dimensions in the same order, and a Vector2 holding the same numbers
        // does not count as equal.
        Assert.False(a.Equals(new Size(6, 4)));
        Assert.False(a.Equals(new Vector2(4, 6)));
    }
}
