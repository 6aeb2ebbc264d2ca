// The host's part, as the Unity editor and player would play it: builds the scene from src/'s classes, runs frames,
// feeds taps and physics contacts, and takes typed commands (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Scene
{
    /// <summary>
    /// Seconds per frame: Frame passes it to Host.Frame, and the wait command converts seconds to
    /// frames with it, so 0.5 s is 30 frames.
    /// </summary>
    public const float Step = 1f / 60;
    /// <summary>
    /// Frames a jump lasts before Frame sends the landing contact, which is half a second at Step.
    /// </summary>
    public const int AirFrames = 30;
    /// <summary>
    /// Sizes of the cat sprite arrays and of the accessory rows; Command refuses any index outside
    /// 0 to one less than these.
    /// </summary>
    public const int Cats = 3, Accessories = 3;

    public SaveLoad saveLoad;
    public BakingCatManager game;
    public CatManager cat;
    public BreadManager bread;
    public Purchaser purchaser;
    public GameObject revivePanel, resultPanel, hint, floor;
    /// <summary>
    /// Frames since the cat was first seen in the air; zeroed when the landing contact is sent.
    /// </summary>
    int airFrames;

    public Scene(string prefsFile)
    {
        // Reset must come first, so the shared object list is empty and PlayerPrefs points at
        // prefsFile before anything registers or loads.
        Host.Reset(prefsFile);
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        saveLoad = new GameObject("SaveLoad").AddComponent<SaveLoad>();
        floor = new GameObject("Floor");
        floor.transform.position = new Vector3(0, -2, 0);

        GameObject catObj = new GameObject("Cat");
        catObj.AddComponent<Rigidbody2D>();
        cat = catObj.AddComponent<CatManager>();
        cat.saveLoad = saveLoad;
        cat.playerTr = catObj.transform;
        // The cat's children are added in an order that other code reads by index: 0 Idle, 1 Jump,
        // 2 Accessories, 3 KnockedOut.
        Child(Child(catObj, "Idle"), "Sprite").AddComponent<SpriteRenderer>();
        Child(Child(catObj, "Jump"), "Sprite").AddComponent<SpriteRenderer>();
        cat.playerTr.GetChild(1).gameObject.SetActive(false);
        GameObject accs = Child(catObj, "Accessories");
        Child(catObj, "KnockedOut").SetActive(false);
        cat.accCatImg = new GameObject("AccCatImage").AddComponent<Image>();
        cat.shareSpR = new GameObject("SharePicture").AddComponent<SpriteRenderer>();
        cat.shareAccTr = Child(cat.shareSpR.gameObject, "ShareAccessories").transform;
        // Each index gets a child in the cat, the picture image and the share picture, so index i
        // names the same accessory in all three rows.
        for (int i = 0; i < Accessories; i++)
        {
            Child(accs, "Acc" + i);
            Child(cat.accCatImg.gameObject, "Acc" + i);
            Child(cat.shareAccTr.gameObject, "Acc" + i);
        }
        cat.playerIdleSpArray = Enumerable.Range(0, Cats).Select(i => new Sprite { name = "cat" + i + " idle" }).ToArray();
        cat.playerJumpSpArray = Enumerable.Range(0, Cats).Select(i => new Sprite { name = "cat" + i + " jump" }).ToArray();
        cat.scoreText = new GameObject("ScoreText").AddComponent<Text>();
        cat.landingEffect = Inactive("LandingEffect");
        cat.bonusEffect = Inactive("BonusEffect");
        cat.bonusScoreObj = Inactive("BonusScoreText");
        cat.bonusScoreObj.AddComponent<Text>();
        cat.bonusScoreObj.AddComponent<Outline>();
        // Attached to an inactive object, so BonusScore gets Awake and OnEnable only when that
        // object is first shown.
        cat.bonusScoreObj.AddComponent<BonusScore>();
        GameObject sounds = new GameObject("Sounds");
        cat.jumpSound = sounds.AddComponent<AudioSource>();
        cat.scoreSound = sounds.AddComponent<AudioSource>();
        cat.bonusSound = Enumerable.Range(0, 5).Select(i => sounds.AddComponent<AudioSource>()).ToArray();
        cat.breadStackDid = new GameObject("LandedBread").transform;

        bread = new GameObject("BreadManager").AddComponent<BreadManager>();
        bread.breadStackTr = new GameObject("IncomingBread").transform;
        bread.breadPrefabs = new[] { Loaf("Bread"), Loaf("Croissant") };

        game = new GameObject("BakingCatManager").AddComponent<BakingCatManager>();
        game.saveLoad = saveLoad;
        game.catManager = cat;
        game.breadManager = bread;
        cat._bcM = game;
        revivePanel = Inactive("RevivePanel");
        ReviveManager revive = revivePanel.AddComponent<ReviveManager>();
        revive._srM = game;
        revive.timerText = Child(revivePanel, "TimerText").AddComponent<Text>();
        game.revivePanel = revivePanel;
        game.resultPanel = resultPanel = Inactive("ResultPanel");

        hint = new GameObject("HintText");
        hint.AddComponent<Text>().text = "Tap to jump";
        hint.AddComponent<FadeOutUIFont>();
        purchaser = new GameObject("Purchaser").AddComponent<Purchaser>();
        purchaser._scM = game;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    static GameObject Inactive(string name)
    {
        GameObject obj = new GameObject(name);
        obj.SetActive(false);
        return obj;
    }

    /// <summary>
    /// A loaf's children are Top, Left and Right in that order, with matching tags; Frame picks the
    /// contacted one by index.
    /// </summary>
    static GameObject Loaf(string name)
    {
        GameObject loaf = new GameObject(name);
        loaf.AddComponent<Animation>();
        Child(loaf, "Top").tag = "Top";
        Child(loaf, "Left").tag = "Left";
        Child(loaf, "Right").tag = "Right";
        return loaf;
    }

    public bool KnockedOut => cat.playerTr.GetChild(3).gameObject.activeSelf;
    public bool InAir => cat.playerTr.GetChild(1).gameObject.activeSelf;

    IEnumerable<Transform> IncomingLoaves => Enumerable.Range(0, bread.breadStackTr.childCount).Select(bread.breadStackTr.GetChild);

    public Transform NearestLoaf()
    {
        // Takes the loaf nearest to x 0, where the cat stands, on either side: loaves at -3.2 and
        // 7.5 give -3.2. Gives null when none is incoming.
        return IncomingLoaves.OrderBy(t => Math.Abs(t.position.x)).FirstOrDefault();
    }

    // One frame, then the contacts physics would give: a jump lasts AirFrames; coming down, the cat lands on the Top of
    // an incoming loaf under it, else on the stack's top; standing, it is hit by the side of a loaf that reaches it.
    public void Frame()
    {
        // Scripts run Start and Update first, so the contacts below use this frame's positions.
        Host.Frame(Step);
        if (KnockedOut)
            return;

        Transform loaf = NearestLoaf();
        // Counts a loaf within one unit on either side: x 0.6 or -0.6 counts, 1.0 does not.
        bool reached = loaf != null && Math.Abs(loaf.position.x) < 1;
        if (InAir)
        {
            // Pre-increment: the contact goes out on the 30th call that finds the cat in the air.
            if (++airFrames < AirFrames)
                return;
            airFrames = 0;
            Transform landed = cat.breadStackDid.childCount > 0 ? cat.breadStackDid.GetChild(cat.breadStackDid.childCount - 1) : null;
            // In order of preference: the Top of an incoming loaf under the cat, then the Top of
            // the highest landed loaf, then the floor.
            Contact(reached ? loaf.GetChild(0) : landed != null ? landed.GetChild(0) : floor.transform);
        }
        else if (reached)
        {
            // A loaf at or right of centre hits with its Left child, and one left of centre with
            // its Right child.
            Contact(loaf.GetChild(loaf.position.x >= 0 ? 1 : 2));
        }
    }

    void Contact(Transform other)
    {
        // Reflection delivers this to CatManager's OnCollisionEnter2D with the touched child, so
        // that child's tag reaches the handler.
        cat.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = other.gameObject });
    }

    public string Command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1] : "";
        switch (words.FirstOrDefault())
        {
            case "play": game.PlayGame(); break;
            // "tap top" presses at 90% of Screen.height (1728 of 1920); any other tap presses at
            // 960.
            case "tap": Host.Tap(new Vector3(0, Screen.height * (arg == "top" ? 0.9f : 0.5f), 0)); break;
            // The number is parsed with the invariant culture; a missing or unparsable number
            // falls to the default case.
            case "wait" when float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                // Starting at 1 runs one frame fewer, since the frame after the switch makes it
                // up: wait 0.2 gives 12 frames in all, and wait 0 still gives one.
                for (int i = 1; i < Math.Round(seconds / Step); i++)
                    Frame();
                break;
            case "revive": game.Revive(); break;
            // Indices that fail the guard are reported as unknown commands, and then no frame
            // runs.
            case "cat" when int.TryParse(arg, out int n) && n >= 0 && n < Cats: cat.SetPlayer(n); break;
            case "acc" when int.TryParse(arg, out int n) && n >= 0 && n < Accessories: cat.SetAcc(n); break;
            case "buy": purchaser.BuyNonConsumable(); break;
            case "restore": purchaser.RestorePurchases(); break;
            default: return "unknown command: " + line;
        }
        // Each accepted command ends with one frame, so a tap set on Input is seen by Update
        // before the status is read.
        Frame();
        return Status();
    }

    public string Status()
    {
        Text bonus = cat.bonusScoreObj.GetComponent<Text>();
        string incoming = string.Join(" ", IncomingLoaves.Select(t => t.position.x.ToString("0.00", CultureInfo.InvariantCulture)));
        // Knocked out outranks jump, and an open revive panel outranks the result panel; the bonus
        // text and the timer show only while their objects are active.
        return string.Format("score {0} | coins {1} | best {2} | landed {3} | incoming [{4}] | cat {5} | bonus {6} | revive {7} | panel {8} | removeAd {9}",
            cat.score, saveLoad.coin, saveLoad.bestscore, cat.breadStackDid.childCount, incoming,
            KnockedOut ? "knocked out" : InAir ? "jump" : "idle", cat.bonusScoreObj.activeSelf ? bonus.text : "-",
            revivePanel.activeSelf ? revivePanel.GetComponent<ReviveManager>().timerNum.ToString() : "-",
            revivePanel.activeSelf ? "revive" : resultPanel.activeSelf ? "result" : "none", saveLoad.removeAd);
    }

    public static void Main()
    {
        Scene scene = new Scene("playerprefs.txt");
        // This frame runs every Start, loading the save, before the first status is printed.
        scene.Frame();
        Console.WriteLine(scene.Status());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            Console.WriteLine(scene.Command(line.Trim()));
    }
}
