// The start: does the Unity engine's part for the scripts of src/. It builds the scene in code,
// fills the serialized fields by name, runs a frame for each command read and prints what the camera shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Static so the tests can call Build, Run and View directly and reach the built objects through
/// the properties below. Every call works on the one shared Engine.Scene.
/// </summary>
public static class Program
{
    /// <summary>
    /// Pixel size of the screen. With the camera's world height of 10, the world is 10 × 1600 / 900
    /// ≈ 17.8 units wide. Run's mouse coordinates and ScreenPosition both use this pixel space.
    /// </summary>
    public const int Width = 1600, Height = 900;
    /// <summary>
    /// DragCards gets the masks 1 &lt;&lt; 8 and 1 &lt;&lt; 9 built from these.
    /// Physics2D.OverlapPoint tests each object's layer against them, so cards and slots must be
    /// made on these layers to be found.
    /// </summary>
    private const int CardLayer = 8, SlotLayer = 9;

    public static Board Board { get; private set; }
    public static Levels Levels { get; private set; }
    public static EvaluateChain EvaluateChain { get; private set; }
    public static GameObject Hand { get; private set; }
    public static GameObject TitleScreen { get; private set; }
    public static TextMeshPro DamageCounter { get; private set; }

    /// <summary>
    /// Inactive parent of every template: the slot, the cards, the monsters and the hand sprites.
    /// While its children stay under it they are never awoken or updated, never hit by OverlapPoint
    /// and never listed by View.
    /// </summary>
    private static GameObject prefabs;
    private static Elements elements;

    public static void Main()
    {
        // Build ends with one frame, so Awake and Start of the active scripts have already run
        // before the first View is printed.
        Build();
        Console.WriteLine(View());
        string line;
        // HasQuit is checked before each read. After an esc that quits, the remaining input lines
        // are never read, and the end of input also stops the loop.
        while (!Application.HasQuit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Run(line) ? View() : $"cannot read \"{line}\": click X Y, move X Y, wait N or esc");
        }
    }

    public static void Build()
    {
        // Clearing the scene lets Build run again, as each test does, without objects of an
        // earlier build answering OverlapPoint or running in Frame.
        Engine.Scene.Clear();
        Camera.main = new Camera(Width, Height, 10);
        prefabs = new GameObject("prefabs");
        prefabs.SetActive(false);
        // One entry per Element in each array. Their names, such as "Fire icon" and "Fire art",
        // are what View later prints for a card's element and art.
        var names = Enum.GetNames<Element>();
        elements = Fill(new Elements(),
            "elementSprites", names.Select(n => new Sprite { name = n + " icon" }).ToArray(),
            "cardArtSprites", names.Select(n => new Sprite { name = n + " art" }).ToArray(),
            "cardMaterials", names.Select(n => new Material { name = n }).ToArray());

        // The Link and Unlink clips share these two events. The stub Animator fires one event per
        // frame, so after a trigger the slot's collider is off for one frame and on again the
        // next.
        var link = new[] { "DeactivateCollider", "ActivateCollider" };
        var slot = Make("card slot", prefabs, SlotLayer);
        Add<SpriteRenderer>(slot, "sprite", new Sprite { name = "slot" });
        // The collider is made first and handed to CardSlotAnimationCues, which the events above
        // call. Its 1.8 × 2.6 size matches the card collider.
        Add<CardSlotAnimationCues>(slot, "collider", Add<Collider2D>(slot, "size", new Vector3(1.8f, 2.6f)));
        Add<Animator>(slot, "clips", new Dictionary<string, string[]> { ["Link"] = link, ["Unlink"] = link });
        Add<SpriteRenderer>(Make("link", slot), "sprite", new Sprite { name = "link" }).gameObject.SetActive(false);

        var dragCards = Make("drag cards");
        Hand = Make("hand");
        Board = Add<Board>(Make("board"), "CardSpacing", 2f, "chainRowHeight", 0.5f, "handRowHeight", -3f, "cardSlot", slot);
        // At world (0, 4) this object shows at pixels (800, 810). EvaluateChain gets this
        // GameObject, while Levels gets the TextMeshPro on it.
        var damageCounter = Make("damage counter", null, 0, 0, 4);
        DamageCounter = Add<TextMeshPro>(damageCounter);
        var elementDisplay = Add<SpriteRenderer>(Make("element display", null, 0, -6, 3.5f));
        TitleScreen = Make("title screen");
        Add<TextMeshPro>(TitleScreen, "text", "Element Chains: click to start");
        // Each Level holds a monster, its damage target, the elements that count against that
        // target and the cards dealt. The tests' hand indices are positions in these card lists.
        Levels = Add<Levels>(Make("levels"), "board", Board, "damageCounter", DamageCounter, "elementDisplay", elementDisplay, "titleScreen", TitleScreen, "levels", new[]
        {
            Level("Slime", 8, new[] { Element.Fire }, "Fire",
                Card<CardSetNextCardElement>(Element.Water, 1, "newElement", Element.Fire),
                Card<CardMultiNextCardDamage>(Element.Fire, 2, "multi", 3),
                Card<TestCard>(Element.Water, 3),
                Card<CardPositiveRating>(Element.Fire, 1)),
            Level("Golem", 10, new[] { Element.Water, Element.Earth }, "Water and Earth",
                Card<CardShareNextCardElement>(Element.Air, 4),
                Card<CardCopyPreviousElement>(Element.Fire, 2),
                Card<CardChangeDamageIfFirstInChain>(Element.Water, 1, "newDamage", 5),
                Card<CardCopyPreviousDamage>(Element.Earth, 0)),
            Level("Harpy", 18, new[] { Element.Air }, "Air",
                Card<CardCloneToNext>(Element.Air, 3),
                Card<CardNextElementConditionalDamageChange>(Element.Earth, 1, "nextElement", Element.Air, "newDamage", 4),
                Card<CardSetNextCardDamage>(Element.Water, 1, "newDamage", 5),
                Card<CardShareElementAndMultiNext>(Element.Air, 1, "multi", 2),
                Card<CardTransferElementFromPreviousToNext>(Element.Fire, 2)),
        });
        // Added only once Levels exists, because Fill stores the reference immediately.
        Add<TitleScreenClear>(TitleScreen, "levels", Levels);
        EvaluateChain = Add<EvaluateChain>(Make("evaluate chain"), "board", Board, "levels", Levels, "damageCounter", damageCounter);
        Add<DragCards>(dragCards, "hand", Hand, "board", Board, "evaluateChain", EvaluateChain,
            "cardMask", new LayerMask { value = 1 << CardLayer }, "cardSlotMask", new LayerMask { value = 1 << SlotLayer },
            "emptyHandSprite", Drawn("empty hand"), "emptyHoveringHandSprite", Drawn("empty hand hovering"),
            "fullHandSprite", Drawn("full hand"), "fullHoveringHandSprite", Drawn("full hand hovering"));
        Add<ExitGame>(Make("exit game"));
        // This first frame awakes and starts every active script.
        Engine.Frame();
    }

    public static bool Run(string command)
    {
        int frames = 1;
        // Split drops empty entries, so extra spaces are accepted. Any other shape goes to
        // default, returns false and runs no frame.
        switch (command.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            // "move" sets both button flags false, so it only moves the pointer. "click" sets the
            // held and pressed flags together, and both last only for the first frame of the
            // command.
            case [var button and ("click" or "move"), var x, var y] when int.TryParse(x, out int screenX) && int.TryParse(y, out int screenY):
                Input.mousePosition = new Vector3(screenX, screenY);
                Input.leftButton = Input.leftButtonDown = button == "click";
                break;
            // "wait 0" is accepted and runs no frame. A negative or non-numeric count falls
            // through to default.
            case ["wait", var count] when int.TryParse(count, out frames) && frames >= 0:
                break;
            case ["esc"]:
                Input.keyDown = KeyCode.Escape;
                break;
            default:
                return false;
        }
        // Input is reset after each frame, so a click or an esc is seen in exactly one frame.
        // mousePosition keeps its value for later commands.
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
            Input.leftButton = Input.leftButtonDown = false;
            Input.keyDown = KeyCode.None;
        }
        return true;
    }

    public static (int x, int y) ScreenPosition(GameObject gameObject)
    {
        // Uses the world position, so parents' offsets count. For example, world (0, 4) gives
        // viewport (0.5, 0.9) and so pixels (800, 810).
        var viewport = Camera.main.WorldToViewportPoint(gameObject.transform.position);
        return ((int)MathF.Round(viewport.x * Width), (int)MathF.Round(viewport.y * Height));
    }

    // A line for each root and each object with a collider, with what is drawn on it and on its children.
    public static string View()
    {
        var lines = new Dictionary<GameObject, List<string>>();
        foreach (var drawn in Engine.Scene.Where(o => o.activeInHierarchy))
        {
            // Each drawn object is reported under its nearest self-or-ancestor with a Collider2D,
            // or else under its root, so a card's texts and sprites join one card line.
            var owner = drawn;
            while (owner.transform.parent != null && owner.GetComponent<Collider2D>() == null) owner = owner.transform.parent.gameObject;
            // A SpriteRenderer with a sprite wins over text, and objects with neither are skipped.
            string shown = drawn.GetComponent<SpriteRenderer>()?.sprite?.name ?? drawn.GetComponent<TextMeshPro>()?.text;
            if (shown == null) continue;
            if (!lines.ContainsKey(owner)) lines[owner] = new List<string>();
            lines[owner].Add(shown);
        }
        // Lines are ordered from the top of the screen (largest y) down, then left to right. Each
        // line reads "x y  name: items", with the items joined by " | ".
        return string.Join(Environment.NewLine, lines
            .Select(line => (position: ScreenPosition(line.Key), line.Key.name, items: string.Join(" | ", line.Value)))
            .OrderByDescending(line => line.position.y).ThenBy(line => line.position.x)
            .Select(line => $"{line.position.x} {line.position.y}  {line.name}: {line.items}")) + Environment.NewLine;
    }

    /// <summary>
    /// The monster template sits at local (5.5, 3) under prefabs.
    /// </summary>
    private static Level Level(string monster, int damageTarget, Element[] damageElements, string elementsSprite, params GameObject[] cards) =>
        Fill(new Level(), "Monster", Drawn(monster, 5.5f, 3), "DamageTarget", damageTarget, "DamageElements", damageElements,
            "elementsSprite", new Sprite { name = elementsSprite }, "Cards", cards);

    private static GameObject Card<T>(Element element, int damage, params object[] fields) where T : Card, new()
    {
        // Named after the class, so a card's View line starts with names such as "TestCard".
        var card = Make(typeof(T).Name, prefabs, CardLayer);
        // The children are made in the order title, effect, damage, art, element, which is the
        // order of the items in the card's View line, as in "TestCard: Fire | Effect Text | 3 |
        // Fire art | Fire icon".
        var texts = new[] { "title", "effect", "damage" }.Select(n => Add<TextMeshPro>(Make(n, card))).ToArray();
        var sprites = new[] { "art", "element" }.Select(n => Add<SpriteRenderer>(Make(n, card))).ToArray();
        Add<Collider2D>(card, "size", new Vector3(1.8f, 2.6f));
        Add<SortingGroup>(card, "sortingOrder", 12);
        Add<CardAnimationCues>(card);
        // This clip fires ApplyEffects, ApplyDamage and ProgressChain on three successive frames,
        // which is why the tests wait three frames per card.
        Add<Animator>(card, "clips", new Dictionary<string, string[]> { ["Evaluate Card"] = new[] { "ApplyEffects", "ApplyDamage", "ProgressChain" } });
        // The per-card fields are set first, then the shared ones. The card's own SpriteRenderer
        // is added last and passed as cardSprite.
        Fill(Add<T>(card, fields), "Element", element, "Damage", damage, "elements", elements,
            "titleTextField", texts[0], "effectTextField", texts[1], "damageTextField", texts[2],
            "cardArtSprite", sprites[0], "elementSprite", sprites[1], "cardSprite", Add<SpriteRenderer>(card));
        return card;
    }

    private static GameObject Drawn(string name, float x = 0, float y = 0) =>
        Add<SpriteRenderer>(Make(name, prefabs, 0, x, y), "sprite", new Sprite { name = name }).gameObject;

    private static GameObject Make(string name, GameObject parent = null, int layer = 0, float x = 0, float y = 0)
    {
        var made = new GameObject(name) { layer = layer };
        // The parent is set before localPosition because the parent setter keeps the world
        // position. The offset is then applied relative to the parent.
        made.transform.parent = parent?.transform;
        made.transform.localPosition = new Vector3(x, y);
        return made;
    }

    /// <summary>
    /// Fills the new component's fields right away, so references are in place before the next
    /// frame awakes it.
    /// </summary>
    private static T Add<T>(GameObject gameObject, params object[] fields) where T : Component, new() => Fill(gameObject.AddComponent<T>(), fields);

    // Fills serialized fields by name, as the engine's loading does: private ones of base classes and [field: SerializeField] properties too.
    private static T Fill<T>(T target, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            string name = (string)fields[i];
            FieldInfo field = null;
            // GetField does not return private fields of base classes, hence the climb through
            // BaseType. A name found on no class runs past object and throws.
            for (var type = target.GetType(); field == null; type = type.BaseType)
            {
                // The second name is the backing field of an auto-property, such as
                // Board.CardSpacing.
                field = type.GetField(name, flags) ?? type.GetField($"<{name}>k__BackingField", flags);
            }
            // fields is read as name and value pairs, and each value is stored as given.
            field.SetValue(target, fields[i + 1]);
        }
        return target;
    }
}
