// The game's two scenes, built in code the way Unity's loader would build them from the scene
// files: scene 0 holds the splash, scene 1 the menu and the game. Serialized fields are filled
// as the loader would: a scene object where one of that type exists, else a placeholder object
// carrying the UI parts its callers look up; arrays as long as the indexes used. Art is blank.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scenes
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>Array lengths: as long as the indexes the code uses.</summary>
    static readonly Dictionary<string, int> arrayLengths = new Dictionary<string, int>
    {
        { "GameUIController.remainKnife", 20 },
        { "GameUIController.starImage", 5 },
        { "GameController.continueSprite", 2 },
        { "GameController.powerSprite", 2 },
        { "GameController.partShield", 6 },
        { "PowerUpController.levelUnlockedImg", 6 },
        { "PowerUpController.unlockedSprite", 6 },
        { "WeaponsUIController.weaponBtnImg", 80 },
        { "WeaponsUIController.weaponBtnIcon", 80 },
        { "WeaponsUIController.weaponSpr", 80 },
        { "WeaponsUIController.remainTextBoss", 2 },
        { "WeaponsUIController.remainImgBoss", 2 },
        { "StartUIController.settingsIcons", 8 },
        { "StartUIController.shopCostText", 0 },
        { "StartUIController.shopCoinsBtn", 0 },
        { "StartUIController.logoDetails", 0 },
        { "StartUIController.starterPack", 4 },
        { "StartUIController.rewardVidBtn", 2 },
        { "SettingController.vibrationBtnSprite", 2 },
        { "CircleController.shieldImg", 2 },
        { "CircleController.circleSprites", 8 },
        { "CircleController.bossSprites", 32 },
        { "ImageAnimScript.animSprites", 4 },
        { "ScrollBtnScript.objectsToScale", 1 },
        { "iPhoneXFix.objects", 1 },
    };

    /// <summary>
    /// Registers a builder for each scene index with the engine: scene 0 holds only the splash
    /// object, and BuildGame builds all of scene 1.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene(0, () => new GameObject("Splash", typeof(SpashController)));
        Engine.RegisterScene(1, BuildGame);
    }

    /// <summary>
    /// Order matters: scripts are created before Fill so Make can return them, and the Set calls
    /// come first because Fill skips non-array fields that already hold a value.
    /// </summary>
    static void BuildGame()
    {
        // It is tagged MainCamera so Camera.main finds it, and it sits 10 units back along z.
        new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.transform.position = new Vector3(0, 0, -10);
        new GameObject("EventSystem", typeof(EventSystem));

        Weapons weapons = MakeWeapons();
        // These prefabs share one shape: a sprite and a circle collider of radius 0.2 on the given
        // layer.
        GameObject coin = Prefab("Coin", Layers.Coin, 0.2f);
        GameObject goldenCoin = Prefab("GoldenCoin", 12, 0.2f);
        GameObject obstacle = Prefab("Obstacle", Layers.Obstacle, 0.2f);
        var coinIcon = new GameObject("CoinIcon", typeof(RectTransform), typeof(Image));
        Engine.MakeAsset(coinIcon);

        // The target: its collider on layer 8 (GameController.circleCollider, LevelGenerator.mainCircle),
        // the circle's sprite and CircleController on a child.
        var circle = new GameObject("Circle", typeof(CircleCollider2D)) { layer = Layers.Circle };
        // The hit collider sits on the parent and the sprite with CircleController on a child;
        // SetParent with false keeps the child at the parent's center.
        circle.GetComponent<CircleCollider2D>().radius = 1.1f;
        var circleSprite = new GameObject("CircleSprite", typeof(SpriteRenderer), typeof(CircleController));
        circleSprite.transform.SetParent(circle.transform, false);

        // Creates one object per game script, named after its type; Make later hands these out for
        // references of that type.
        foreach (Type type in new[] { typeof(AdsController), typeof(AdsAdmobScript), typeof(AdsFANScript),
            typeof(AdsUnityScript), typeof(BaseService), typeof(IAPController), typeof(ColorController), typeof(LevelGenerator),
            typeof(PowerUpController), typeof(GameUIController), typeof(WeaponsUIController), typeof(GameController),
            typeof(StartUIController), typeof(AudioController), typeof(UIAnimController), typeof(SettingController), typeof(iPhoneXFix) })
            new GameObject(type.Name, typeof(RectTransform), type);
        new GameObject("InAppManager", typeof(InAppVerifier), typeof(InAppManager));
        new GameObject("ScrollBtnScript", typeof(RectTransform), typeof(Button), typeof(ScrollBtnScript));
        new GameObject("ImageAnimScript", typeof(SpriteRenderer), typeof(ImageAnimScript));
        new GameObject("Animator2d", typeof(RectTransform), typeof(Image), typeof(Animator2d));

        // These are set by hand because Fill would give each field its own placeholder or its own
        // Weapons asset, whereas here one Weapons asset is shared by all three controllers.
        Set(Find<GameController>(), "circleCollider", circle.transform);
        Set(Find<GameController>(), "weapons", weapons);
        Set(Find<StartUIController>(), "weapons", weapons);
        Set(Find<WeaponsUIController>(), "weapons", weapons);
        Set(Find<StartUIController>(), "coinsIconPrefab", coinIcon);
        var level = Find<LevelGenerator>();
        Set(level, "mainCircle", circle.transform);
        Set(level, "obstacle", obstacle);
        Set(level, "coin", coin);
        Set(level, "goldenCoin", goldenCoin);
        // A float field, which Fill never sets.
        Set(Find<ScrollBtnScript>(), "scaleOffset", 0.9f);
        var logo = (RectTransform)new GameObject("Logo", typeof(RectTransform), typeof(Image)).transform;
        var menu = (RectTransform)new GameObject("MenuButtons", typeof(RectTransform), typeof(Image)).transform;
        // The logo plays at start from offset (0, 400); the menu buttons move by (0, -1200) going
        // to the game and return to zero offset afterwards.
        Find<UIAnimController>().AnimNodes = new[]
        {
            Anim(UIAnimController.AnimNodeTag.Start, true, logo, UIAnimController.AnimType.FromOffset, new Vector2(0, 400), DG.Tweening.Ease.OutBack),
            Anim(UIAnimController.AnimNodeTag.ToGame, false, menu, UIAnimController.AnimType.AddOffset, new Vector2(0, -1200), DG.Tweening.Ease.InQuad),
            Anim(UIAnimController.AnimNodeTag.FromGame, false, menu, UIAnimController.AnimType.ToOffset, Vector2.zero, DG.Tweening.Ease.OutQuad),
        };

        // Fills each script from the game's assembly, using its type name as the arrayLengths
        // owner; the array is taken before filling, so scripts that Make adds to placeholders are
        // not filled themselves.
        foreach (MonoBehaviour script in Object.FindObjectsOfType<MonoBehaviour>().Where(s => s.GetType().Assembly == typeof(GameController).Assembly))
            Fill(script, script.GetType().Name);

        // Closed, as the scene file keeps them: what the game opens with SetActive(true) starts
        // inactive, what it opens by scaling starts at scale 0. The leader board scales in as it opens.
        StartUIController start = Find<StartUIController>();
        GameController game = Find<GameController>();
        start.leaderBoard.gameObject.AddComponent<NodeScaleOpenScript>();
        // These lines read references that Fill has just set, so they must run after the Fill
        // loop.
        foreach (Transform panel in new[] { start.leaderBoard, start.ratePanel, start.completePurchasePanel, start.starterPackContainer, game.cancelContinue })
            panel.gameObject.SetActive(false);
        // The four starter pack popups and four single popups all start at scale 0.
        foreach (Transform popup in start.starterPack.Concat(new[] { start.unlockedPanel, start.powerUpTransform, game.isSecondChancePanel.transform, game.powerTransform }))
            popup.localScale = Vector3.zero;
    }

    static AnimNode Anim(UIAnimController.AnimNodeTag tag, bool autoPlay, RectTransform node, UIAnimController.AnimType type, Vector2 offset, DG.Tweening.Ease ease)
    {
        var ui = new UINode { node = node, offsetPos = offset, speed = 0.5f, ease = ease, type = type };
        return new AnimNode { tag = tag, autoPlay = autoPlay, nodes = new[] { ui } };
    }

    /// <summary>The Weapons asset: 80 knives, globalIndex 1-80, all thrown as the knife prefab;
    /// slots 32-47 are unlocked with reward-video credits.</summary>
    static Weapons MakeWeapons()
    {
        // This is the knife prefab that every weapon slot throws; its Rigidbody2D is not
        // simulated, so the prefab itself takes no part in physics.
        var knife = new GameObject("Knife", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(Weapon)) { layer = Layers.Weapon };
        knife.GetComponent<Rigidbody2D>().simulated = false;
        knife.GetComponent<CircleCollider2D>().radius = 0.25f;
        var trail = new GameObject("Trail", typeof(TrailRenderer));
        var parts = new GameObject("Parts", typeof(ParticleSystem));
        foreach (GameObject child in new[] { trail, parts })
        {
            child.transform.SetParent(knife.transform, false);
            child.SetActive(false);
        }
        var weapon = knife.GetComponent<Weapon>();
        // Set through FieldOf, which also finds fields declared on a base class of Weapon.
        Set(weapon, "rb", knife.GetComponent<Rigidbody2D>());
        Set(weapon, "trail", trail.GetComponent<TrailRenderer>());
        Set(weapon, "parts", parts.GetComponent<ParticleSystem>());
        Engine.MakeAsset(knife);

        var weapons = ScriptableObject.CreateInstance<Weapons>();
        weapons.name = "Weapons";
        weapons.uiColor = new Color(0.5f, 0.5f, 0.5f);
        // Slot i gets globalIndex i + 1 and the same knife. videoCost is 3 for i from 32 to 47, so
        // slot 40 has globalIndex 41 and costs 3, while slot 48 costs nothing.
        weapons.arrows = Enumerable.Range(0, 80).Select(i => new WeaponSettings
        {
            arrow = weapon,
            name = "Knife " + (i + 1),
            globalIndex = i + 1,
            videoCost = i >= 32 && i < 48 ? 3 : 0,
            color = Color.white,
        }).ToArray();
        return weapons;
    }

    static GameObject Prefab(string name, int layer, float radius)
    {
        var go = new GameObject(name, typeof(SpriteRenderer), typeof(CircleCollider2D)) { layer = layer };
        go.GetComponent<CircleCollider2D>().radius = radius;
        Engine.MakeAsset(go);
        return go;
    }

    static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }

    static FieldInfo FieldOf(Type type, string name)
    {
        // GetField with NonPublic misses private fields declared on a base class, so each class up
        // the chain is searched on its own; an unknown name throws MissingFieldException.
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Fields | BindingFlags.DeclaredOnly);
            if (f != null)
                return f;
        }
        throw new MissingFieldException(type.Name, name);
    }

    static void Set(object target, string field, object value)
    {
        FieldOf(target.GetType(), field).SetValue(target, value);
    }

    /// <summary>Fills the serialized references still empty, as the scene file would.</summary>
    static void Fill(object target, string owner)
    {
        foreach (FieldInfo f in target.GetType().GetFields(Fields))
        {
            // Skips non-serialized fields, private fields without SerializeField, and non-array
            // fields that hold a value; a value-type field always holds a boxed value, so it is
            // never filled.
            if (f.IsNotSerialized || !f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.GetValue(target) != null && !f.FieldType.IsArray)
                continue;
            Type type = f.FieldType;
            // Arrays of other element types fall through both branches and stay as they are.
            if (type.IsArray && (typeof(Object).IsAssignableFrom(type.GetElementType()) || IsGameClass(type.GetElementType())))
            {
                var current = (Array)f.GetValue(target);
                if (current != null && current.Length > 0)
                    continue;
                // For example, GameUIController.remainKnife gives 20 elements named remainKnife[0]
                // to remainKnife[19]; a 0 entry gives an empty array, and a missing entry throws
                // KeyNotFoundException.
                var array = Array.CreateInstance(type.GetElementType(), arrayLengths[owner + "." + f.Name]);
                for (int i = 0; i < array.Length; i++)
                    array.SetValue(Make(type.GetElementType(), f.Name + "[" + i + "]"), i);
                f.SetValue(target, array);
            }
            else if (typeof(Object).IsAssignableFrom(type) || IsGameClass(type))
            {
                f.SetValue(target, Make(type, f.Name));
            }
        }
    }

    static bool IsGameClass(Type type)
    {
        // Plain classes from the game's assembly that are marked Serializable; Fill creates these
        // and fills them like nested scene data.
        return type.IsClass && type.Assembly == typeof(GameController).Assembly && type.IsDefined(typeof(SerializableAttribute), false);
    }

    static object Make(Type type, string name)
    {
        // Only script and Camera references reuse a scene component; a Transform or Image
        // reference always gets a new placeholder.
        if (typeof(MonoBehaviour).IsAssignableFrom(type) || type == typeof(Camera))
        {
            // Takes the first component of the type in the scene; if there is none, the code falls
            // through and makes a placeholder that carries that script.
            Object existing = Object.FindObjectsOfType<Component>().FirstOrDefault(type.IsInstanceOfType);
            if (existing != null)
                return existing;
        }
        if (!typeof(Object).IsAssignableFrom(type))
        {
            // Created even when its constructor is non-public, then filled with its type name as
            // the arrayLengths owner.
            object nested = Activator.CreateInstance(type, true);
            Fill(nested, type.Name);
            return nested;
        }
        if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
        {
            // Unity objects that are neither components nor GameObjects are created directly and
            // named after the field.
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
        // Graphic, Selectable, Transform and GameObject references get both an Image and a Button
        // so callers find either one; any other component type is added as it is.
        var placeholder = new GameObject(name, typeof(RectTransform));
        if (type == typeof(Text))
            placeholder.AddComponent<Text>();
        else if (typeof(Graphic).IsAssignableFrom(type) || typeof(Selectable).IsAssignableFrom(type) || typeof(Transform).IsAssignableFrom(type) || type == typeof(GameObject))
        {
            placeholder.AddComponent<Image>();
            placeholder.AddComponent<Button>();
        }
        else
            placeholder.AddComponent(type);
        return type == typeof(GameObject) ? placeholder : (object)placeholder.GetComponent(type);
    }
}
