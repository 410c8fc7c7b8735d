// The engine's part: the game's road scene as the engine would load it, with every script in place and
// its fields set, run frame by frame on typed input; Show prints what the screen would show.
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using BezierSolution;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class RoadScene
{
    public const string Help = "Commands: N [turn] [speed] (N frames of 1/60 s, turn and speed from -1 to 1), click X Y, drag X1 Y1 X2 Y2. The light switch is at 400 300.";
    /// <summary>
    /// FindAction looks these up by exact name, so Frames and Click must use these four names; any
    /// other name gives null.
    /// </summary>
    public readonly InputActionAsset input = new InputActionAsset("Turn", "Speed", "Click", "Position");
    public readonly Canvas canvas;
    public readonly BezierSpline road;
    public readonly FollowSpline car;
    public readonly Camera camera;
    public readonly CameraFollow chase;
    public readonly RoadMove lanes;
    public readonly GameObject light, handle, cone;
    public readonly MoveTraffic[] traffic;
    public readonly EventTrigger eventTrigger;
    public readonly FaltaMuchoEvent faltaMucho;
    public readonly AmbulanchaTrigger ambulanceTrigger;

    /// <summary>
    /// Engine.Clear runs first and Engine.Awake last, after every object below is made and every
    /// field is set.
    /// </summary>
    public RoadScene()
    {
        Engine.Clear();
        // Centred at (400, 300) with the screen's 800 by 600 size, so Under can compare screen
        // points directly with its children's world corners.
        canvas = Make("Canvas", null, new Vector3(Screen.width / 2, Screen.height / 2, 0), typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        // A straight stretch, a bend to the right and another straight one, each about 300 long.
        road = Make("Road", null, Vector3.zero, typeof(BezierSpline)).GetComponent<BezierSpline>();
        // Ten points make three segments, since the spline reads them as an end followed by two
        // handles and an end for each; a count other than 3k + 1 leaves trailing points unused.
        road.points = new[] { V(0, 0), V(0, 100), V(0, 200), V(0, 300), V(0, 405), V(85, 490), V(190, 490), V(290, 490), V(390, 490), V(490, 490) };
        Make("AngerLevel", null, Vector3.zero, typeof(AngerLevel));

        // At(0, -7.5) is (7.5, 0, 0): the road starts along +z, Cross((0, 0, 1), up) is (-1, 0,
        // 0), and -7.5 times that is +7.5 in x. Traffic at offsets -2.5 and -12.5 runs 5 to either
        // side of this lane.
        GameObject c = Make("Car", null, At(0, -7.5f), typeof(Rigidbody), typeof(Collider), typeof(FollowSpline));
        c.tag = "Coche";
        // Physics.Step moves only bodies left at None, so with FreezeAll only the scripts move the
        // car.
        c.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        // Contacts start when centres are closer than the two radii added: 3 against a traffic
        // car's body, 5.5 against its near-miss trigger.
        c.GetComponent<Collider>().radius = 1.5f;
        camera = Make("Camera", c.transform, new Vector3(0, 2, 0), typeof(Camera)).GetComponent<Camera>();
        camera.gameObject.tag = "MainCamera";
        GameObject body = Make("Body", c.transform, Vector3.zero);
        // Three ahead of the camera at the same height, so a ray through the screen centre (400,
        // 300) reaches it while the camera looks straight ahead, entering its sphere 2.7 away.
        GameObject lightSwitch = Make("LightSwitch", c.transform, new Vector3(0, 2, 3), typeof(Collider));
        lightSwitch.tag = "LightSwitch";
        lightSwitch.GetComponent<Collider>().radius = 0.3f;
        lightSwitch.GetComponent<Collider>().isTrigger = true;
        handle = Make("Handle", lightSwitch.transform, Vector3.zero);
        this.light = Make("CabinLight", c.transform, new Vector3(0, 2.5f, 1));
        this.light.SetActive(false);
        car = c.GetComponent<FollowSpline>();
        car.line = road;
        Set(car, "moveSpeed", 20f, "turnSpeed", 10f, "cameraRotationMax", 10f, "cameraRotationSpeed", 20f, "iaa", input,
            "maxSpeed", 40f, "minSpeed", 10f, "minFOV", 60f, "maxFOV", 90f, "cam", camera,
            "initialPos", Make("InitialPos", c.transform, new Vector3(0, 2, 0)).transform, "endPos", Make("EndPos", c.transform, new Vector3(0, 2, -2)).transform,
            "explosion", Sound("Explosion", c, "explosion"), "chillido", Sound("Scream", c, "chillido"),
            "meshes", body, "volante", Make("Volante", body.transform, new Vector3(0, 1, 1)),
            "medianaBubbles", Bubbles("Mediana", "¡La mediana!"), "lateralBubbles", Bubbles("Lateral", "¡Que te sales!"), "burbujaCuidao", Bubbles("Cuidado", "¡Cuidado!"));
        Set(Make("Interior", null, Vector3.zero, typeof(InteriorManager)).GetComponent<InteriorManager>(), "iaa", input, "lightHandle", handle, "lightObject", this.light);

        // Not a child of the car: the follow script moves it, and its starting place equals the
        // offset it keeps.
        chase = Make("ChaseCamera", null, new Vector3(0, 5, -10), typeof(Camera), typeof(CameraFollow)).GetComponent<CameraFollow>();
        chase.target = c.transform;
        chase.offset = new Vector3(0, 5, -10);
        lanes = Make("Lanes", null, Vector3.zero, typeof(RoadMove)).GetComponent<RoadMove>();
        Set(lanes, "car", c.transform);

        // Each call gives offset across the road, distance from the road's start and speed; the
        // car at 7.5 is on the other side of the centre line, at x = -7.5 on the first straight.
        traffic = new[] { Traffic(-2.5f, 60, 10), Traffic(-12.5f, 330, 12), Traffic(7.5f, 100, 15) };
        cone = Make("Cone", null, At(800, -7.5f), typeof(Rigidbody), typeof(Collider));
        cone.tag = "Cono";
        cone.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

        // The three triggers sit on the centre line; with radius 16 (set in the loop below) and
        // the car's 1.5, a car 7.5 off centre on the first straight touches one within sqrt(17.5²
        // - 7.5²), about 15.8, before or after it.
        eventTrigger = Make("EventTrigger", null, At(100, 0), typeof(Collider), typeof(EventTrigger)).GetComponent<EventTrigger>();
        // The two prefabs differ only in whether they get an Animator.
        eventTrigger.bubblePrefabs = new[] { Bubble("Evento", "", true), Bubble("Evento", "", false) };
        eventTrigger.canvas = canvas;
        eventTrigger.numBubbles = 3;
        eventTrigger.spawnRadius = 150;
        eventTrigger.randomPhrasesLasai = new[] { "Qué tranquilo", "Buen día" };
        eventTrigger.randomPhrasesHasarre = new[] { "Venga ya", "¿Quién conduce así?" };
        eventTrigger.randomPhrasesJmj = new[] { "¡¡Aparta!!", "¡¡Se acabó!!" };
        faltaMucho = Make("FaltaMucho", null, At(200, 0), typeof(Collider), typeof(FaltaMuchoEvent)).GetComponent<FaltaMuchoEvent>();
        faltaMucho.bubblePrefab = Bubbles("FaltaMucho", "¿Falta mucho?");
        ambulanceTrigger = Make("AmbulanchaTrigger", null, At(350, 0), typeof(Collider), typeof(AmbulanchaTrigger)).GetComponent<AmbulanchaTrigger>();
        GameObject ambulance = Prefab(Make("Ambulance", null, Vector3.zero, typeof(Collider), typeof(Ambulancia)));
        ambulance.tag = "Ambulancia";
        ambulance.GetComponent<Collider>().radius = 1.5f;
        ambulance.GetComponent<Ambulancia>().moveSpeed = 35;
        // burbujon gets three markers, one for each value 0 to 2 that AngerLevel.GetAngerLevel
        // returns.
        Set(ambulanceTrigger, "ambulancia", ambulance, "line", road, "fs", car, "spawnOffsetsPositive", new[] { -2.5f, -7.5f, -12.5f },
            "burbujon", Enumerable.Range(0, 3).Select(level => Marker("Ambulancia" + level)).ToArray());
        foreach (Collider trigger in new Component[] { eventTrigger, faltaMucho, ambulanceTrigger }.Select(t => t.GetComponent<Collider>()))
        {
            trigger.isTrigger = true;
            trigger.radius = 16;
        }
        Engine.Awake();
    }

    static Vector3 V(float x, float z) => new Vector3(x, 0, z);

    // The point at that distance along the road and that offset across it, as the scripts place cars.
    Vector3 At(float distance, float offset)
    {
        // t starts at 0, so the distance is measured from the road's start; the offset is taken
        // across the tangent at the point reached.
        float t = 0;
        Vector3 pos = road.MoveAlongSpline(ref t, distance);
        return pos + Vector3.Cross(road.GetTangent(t), Vector3.up).normalized * offset;
    }

    static GameObject Make(string name, Transform parent, Vector3 localPosition, params System.Type[] components)
    {
        // SetParent with false keeps local values, so localPosition is relative to the parent, or
        // to the world when parent is null.
        var g = new GameObject(name, components);
        g.transform.SetParent(parent, false);
        g.transform.localPosition = localPosition;
        return g;
    }

    /// <summary>
    /// Returns the same object, so a call can wrap Make.
    /// </summary>
    static GameObject Prefab(GameObject g)
    {
        Engine.Prefab(g);
        return g;
    }

    // What Unity's deserialization does: sets the scene's values into the scripts' fields, private ones too.
    public static void Set(object target, params object[] fieldsAndValues)
    {
        // Arguments alternate name and value; an odd count fails on the missing value, and a name
        // the script's type does not declare makes GetField return null and the SetValue call
        // throw.
        for (int i = 0; i < fieldsAndValues.Length; i += 2)
            target.GetType().GetField((string)fieldsAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, fieldsAndValues[i + 1]);
    }

    static AudioClip[] Clips(params string[] names) => names.Select(n => new AudioClip { name = n }).ToArray();

    static AudioSource Sound(string name, GameObject parent, string clip)
    {
        AudioSource source = Make(name, parent.transform, Vector3.zero, typeof(AudioSource)).GetComponent<AudioSource>();
        source.clip = Clips(clip)[0];
        return source;
    }

    MoveTraffic Traffic(float offset, float start, float speed)
    {
        // Two colliders on one object: a solid one of 1.5 and a trigger of 4 for near misses.
        // Physics.Step skips pairs on the same object, so they never touch each other.
        GameObject g = Make("Traffic", null, At(start, offset), typeof(Rigidbody), typeof(MoveTraffic));
        g.tag = "Traffic";
        g.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        g.AddComponent<Collider>().radius = 1.5f;
        Collider nearMiss = g.AddComponent<Collider>();
        nearMiss.radius = 4;
        nearMiss.isTrigger = true;
        MoveTraffic mt = g.GetComponent<MoveTraffic>();
        mt.line = road;
        mt.offset = offset;
        Set(mt, "moveSpeed", speed, "startDist", start);
        return mt;
    }

    // A bubble prefab for each anger level, with the level in its name and its phrase.
    static GameObject[] Bubbles(string name, string phrase) =>
        Enumerable.Range(0, 3).Select(level => Bubble(name + level, phrase + new string('!', level), level != 1)).ToArray();

    static GameObject Bubble(string name, string phrase, bool animator)
    {
        // The 120 by 120 bubble holds a 110 by 110 text area, leaving 5 on each side.
        GameObject b = Prefab(Make(name, null, Vector3.zero, typeof(RectTransform), typeof(AudioSource), typeof(SpawnRandomPos), typeof(DraggableBubble), typeof(ExplodingBubble), typeof(BubbleBehaviour)));
        ((RectTransform)b.transform).sizeDelta = new Vector2(120, 120);
        TextMeshProUGUI text = Make("Text", b.transform, Vector3.zero, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        text.rectTransform.sizeDelta = new Vector2(110, 110);
        text.text = phrase;
        Set(b.GetComponent<SpawnRandomPos>(), "minX", -300f, "maxX", 300f, "minY", -200f, "maxY", 200f, "audios", Clips("bubble1", "bubble2"));
        ExplodingBubble pop = b.GetComponent<ExplodingBubble>();
        pop.bubbleLife = 3;
        // Without an Animator, popAnim stays null.
        pop.popAnim = animator ? b.AddComponent<Animator>() : null;
        b.GetComponent<BubbleBehaviour>().bubbleText = text;
        b.GetComponent<BubbleBehaviour>().bubbleImage = (RectTransform)b.transform;
        return b;
    }

    static GameObject Marker(string name)
    {
        // Starts 250 above its parent's centre.
        GameObject m = Prefab(Make(name, null, new Vector3(0, 250, 0), typeof(RectTransform), typeof(AudioSource), typeof(AmbulanceMovement)));
        ((RectTransform)m.transform).sizeDelta = new Vector2(80, 60);
        Set(m.GetComponent<AmbulanceMovement>(), "minSide", -300f, "maxSide", 300f, "audios", Clips("sirena1", "sirena2"));
        return m;
    }

    // One command a line; a line that cannot be read is skipped.
    public void Command(string line)
    {
        // A verb is kept only when the first word starts with a letter. "30 1 0.5" runs 30 frames
        // with turn 1 and speed 0.5; "30 x" gives NaN, so verb becomes "?" and the help is
        // printed. (int) truncates, so "2.9" runs 2 frames and a negative count runs none.
        string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        string verb = words.Length > 0 && char.IsLetter(words[0][0]) ? words[0] : "";
        float[] v = words.Skip(verb == "" ? 0 : 1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
        if (v.Any(float.IsNaN)) verb = "?";
        if (verb == "" && v.Length is >= 1 and <= 3) Frames((int)v[0], v.Length > 1 ? v[1] : 0, v.Length > 2 ? v[2] : 0);
        else if (verb == "click" && v.Length == 2) Click(v[0], v[1]);
        else if (verb == "drag" && v.Length == 4) Drag(v[0], v[1], v[2], v[3]);
        else System.Console.WriteLine($"Cannot read \"{line}\". {Help}");
    }

    // Frames with Turn and Speed held at those values.
    public void Frames(int n, float turn = 0, float speed = 0)
    {
        // The values hold for all n frames and are then reset to 0, so no input carries into the
        // next command.
        input.FindAction("Turn").Set(turn);
        input.FindAction("Speed").Set(speed);
        for (int i = 0; i < n; i++) Engine.Frame();
        input.FindAction("Turn").Set(0f);
        input.FindAction("Speed").Set(0f);
    }

    // Click fires with Position there, and the bubble under the point gets its click, as its button would.
    public void Click(float x, float y)
    {
        // Press only counts on the following frame, so the two frames run here are where it is
        // read; Position is not reset afterwards and keeps the click point.
        input.FindAction("Position").Set(new Vector2(x, y));
        input.FindAction("Click").Press();
        Under<ExplodingBubble>(x, y)?.ExplodeBubble();
        Frames(2);
    }

    // Press on the bubble under the first point, drag it a step a frame and let go at the second.
    public void Drag(float x1, float y1, float x2, float y2, int steps = 5)
    {
        // The bubble is looked up only once, at the starting point.
        DraggableBubble bubble = Under<DraggableBubble>(x1, y1);
        if (bubble == null)
        {
            System.Console.WriteLine("No bubble there.");
            return;
        }
        // Drag 100 100 200 100 with 5 steps presses at x 100, drags through 120, 140, 160 and 180
        // with a frame after each, and releases at 200.
        PointerEventData At(int i) => new PointerEventData { position = new Vector2(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps) };
        bubble.OnPointerDown(At(0));
        for (int i = 1; i < steps; i++)
        {
            bubble.OnDrag(At(i));
            Engine.Frame();
        }
        bubble.OnPointerUp(At(steps));
        Engine.Frame();
    }

    // The topmost bubble on the canvas whose rectangle holds the screen point.
    public T Under<T>(float x, float y) where T : Component
    {
        var corners = new Vector3[4];
        // Later children of a canvas are drawn on top, hence Reverse. Corner 0 is bottom left and
        // corner 2 top right, with edges inclusive: a 120-wide bubble at (400, 300) covers x 340
        // to 460. A child without T does not hide one beneath it.
        return canvas.transform.Cast<RectTransform>().Reverse().Where(b =>
        {
            b.GetWorldCorners(corners);
            return x >= corners[0].x && x <= corners[2].x && y >= corners[0].y && y <= corners[2].y;
        }).Select(b => b.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    /// <summary>
    /// Reads the private field t and scales it by the road's length; a driver without such a field
    /// fails here.
    /// </summary>
    public float Distance(Component driver) => (float)driver.GetType().GetField("t", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(driver) * road.length;

    public string Show()
    {
        var s = new StringBuilder($"{Time.time:0.00} s  car: distance {car.getPositionInSpline():0.0}, offset {car.GetOffset():0.0}, field of view {camera.fieldOfView:0}, anger {AngerLevel.GetAngerLevel()}\n");
        // Only direct children of the canvas are listed, with the size scaled by their x scale.
        foreach (RectTransform b in canvas.transform)
            s.Append($"  bubble {b.gameObject.name} at {b.position}, size {b.sizeDelta * b.localScale.x}: \"{b.GetComponentInChildren<TMP_Text>()?.text}\"\n");
        foreach (Ambulancia a in Object.FindObjectsOfType<Ambulancia>())
            s.Append($"  ambulance: distance {Distance(a):0.0}, offset {a.offset}\n");
        foreach (MoveTraffic t in Object.FindObjectsOfType<MoveTraffic>())
            s.Append($"  traffic: distance {Distance(t):0.0}, offset {t.offset}{(t.enabled ? "" : ", stopped")}\n");
        return s.Append($"  cabin light {(light.activeSelf ? "on" : "off")}").ToString();
    }
}
