/*
 * Drives a RoadScene frame by frame as a player would and checks what the player meets: distance
 * along the spline, the camera's field of view, bubbles under the canvas, console lines and the
 * scene loaded after a crash. xUnit builds a new JobTests for each test, so each test gets its own
 * scene and its own captured console. The engine stub keeps objects, routines and time in statics,
 * so tests must run one at a time. Until runs at most 6000 frames and then asserts, so a missed
 * event fails the test instead of hanging it.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job of the road scene, driven as a player drives it, then the rules that the jobs rest on.
public class JobTests
{
    readonly RoadScene s = new RoadScene();
    readonly StringWriter log = new StringWriter();

    /// <summary>
    /// Debug and print in the stub write to Console, so from here on the sound lines and error
    /// texts that the tests search for land in log.
    /// </summary>
    public JobTests() => Console.SetOut(log);

    /// <summary>
    /// Only direct children of the canvas count, matched by name prefix: "Mediana" takes every
    /// numbered variant, while "Mediana0" takes only that one.
    /// </summary>
    Transform[] Bubbles(string name) => s.canvas.transform.Cast<Transform>().Where(b => b.gameObject.name.StartsWith(name)).ToArray();

    // Runs frames until the condition holds and gives the scene time then.
    float Until(Func<bool> condition)
    {
        for (int i = 0; i < 6000 && !condition(); i++) s.Frames(1);
        Assert.True(condition());
        return Time.time;
    }

    [Fact]
    public void Drive()
    {
        s.Frames(120);
        float plain = s.car.getPositionInSpline();
        // 40 in 120 frames is 20 per second, if frames last a sixtieth of a second, as the 12/60f
        // in Ambulance assumes.
        Assert.Equal(40, plain, 0);
        var fast = new RoadScene();
        fast.Frames(120, 0, 1);
        // Holding the third argument for the same two seconds must cover more than 5 extra units
        // and widen the view past 75.
        Assert.True(fast.car.getPositionInSpline() > plain + 5 && fast.camera.fieldOfView > 75);
        fast.Frames(60, 1);
        fast.Frames(600);
        // After a second of the second argument and ten quiet seconds, the car must have settled
        // at offset -15.5 with the view back at 70.
        Assert.Equal(-15.5f, fast.car.GetOffset());
        Assert.Equal(70, fast.camera.fieldOfView, 0);
    }

    [Fact]
    public void DrivingFaults()
    {
        s.Frames(90, -1);
        // A fault held without a break raises its bubble once: the further 120 frames add a
        // Lateral bubble but no second Mediana.
        Assert.Equal("Mediana0", Bubbles("Mediana").Single().gameObject.name);
        s.Frames(120, -1);
        Assert.Single(Bubbles("Mediana"));
        Assert.Equal("Lateral1", Bubbles("Lateral").Single().gameObject.name);
        s.Frames(100, 1);
        s.Frames(30, -1);
        // Swinging the other way and back is what raises a second Mediana bubble.
        Assert.Equal(2, Bubbles("Mediana").Length);
        Assert.Single(Bubbles("Lateral"));
    }

    [Fact]
    public void NearMiss()
    {
        s.Frames(420);
        Assert.Single(Bubbles("Cuidado"));
        // The Cuidado bubble appears while traffic car 0 stays enabled, so no crash happened.
        Assert.True(s.traffic[0].enabled);
    }

    [Fact]
    public void Crash()
    {
        s.Frames(30, -1);
        // Later times are measured from the explosion line: the screech about 1 second after it,
        // the MainMenu load about 4 seconds after it.
        float crash = Until(() => log.ToString().Contains("Sound: explosion"));
        float distance = s.car.getPositionInSpline();
        Assert.False(s.traffic[0].enabled);
        Assert.Equal(1, Until(() => log.ToString().Contains("Sound: chillido")) - crash, 1);
        Assert.Equal(4, Until(() => SceneManager.loaded == "MainMenu") - crash, 1);
        // Engine.Frame does nothing once a scene is loaded, so what is checked from here is the
        // state at the load.
        Assert.True(s.traffic[0].transform.position.y > 10);
        Assert.Equal(RigidbodyConstraints.None, s.car.GetComponent<Rigidbody>().constraints);
        // The car's distance must not change between the crash and the load.
        Assert.Equal(distance, s.car.getPositionInSpline());
    }

    [Fact]
    public void ChaseCamera()
    {
        s.Frames(60);
        Vector3 toCar = s.car.transform.position - s.chase.transform.position;
        Assert.True((s.car.transform.position + s.chase.offset - s.chase.transform.position).magnitude < 3);
        // A dot product of 1 means the camera's forward axis points straight at the car.
        Assert.Equal(1, Vector3.Dot(s.chase.transform.rotation * Vector3.forward, toCar.normalized), 3);
    }

    [Fact]
    public void Traffic()
    {
        s.Frames(60);
        MoveTraffic car = s.traffic[2];
        // After one second traffic car 2 is at 115 along the road, 7.5 to the side of the road's
        // point at that fraction of its length.
        Assert.Equal(115, s.Distance(car), 0);
        Assert.Equal(7.5f, (car.transform.position - s.road.GetPoint(s.Distance(car) / s.road.length)).magnitude, 2);
        car.Accelerate(30);
        s.Frames(60);
        // Accelerate(30) then adds 30 in the next second: 115 becomes 145.
        Assert.Equal(145, s.Distance(car), 0);
    }

    [Fact]
    public void Ambulance()
    {
        // A single offset fixes the lane the ambulance spawns in, so the check below can expect
        // -2.5.
        RoadScene.Set(s.ambulanceTrigger, "spawnOffsetsPositive", new[] { -2.5f });
        Until(() => UnityEngine.Object.FindObjectOfType<Ambulancia>() != null);
        Ambulancia ambulance = UnityEngine.Object.FindObjectOfType<Ambulancia>();
        Assert.Equal(-2.5f, ambulance.offset);
        // The ambulance appears about 30 units behind the car.
        Assert.InRange(s.car.getPositionInSpline() - s.Distance(ambulance), 29, 31);
        s.Frames(1);
        Assert.Contains("Sound: sirena", log.ToString());
        Transform marker = Bubbles("Ambulancia").Single();
        Assert.Equal(100, marker.position.x, 1);
        float traffic = s.Distance(s.traffic[0]);
        s.Frames(12, -1);
        // Traffic car 0 moves at 35 per second: 12 frames give 35 × 12 / 60 = 7 units.
        Assert.Equal(35 * 12 / 60f, s.Distance(s.traffic[0]) - traffic, 1);
        Assert.Equal(400 - 3 * 70, marker.position.x, 1);
        Until(() => Bubbles("Ambulancia").Length == 0);
        // The marker goes away only once the ambulance has passed the car.
        Assert.True(s.Distance(ambulance) > s.car.getPositionInSpline());
    }

    [Fact]
    public void EventBubbles()
    {
        float start = Until(() => Bubbles("Evento").Length == 1);
        Assert.Contains(Bubbles("Evento")[0].GetComponentInChildren<TMP_Text>().text, s.eventTrigger.randomPhrasesLasai);
        // The second event bubble comes about one second after the first.
        Assert.Equal(1, Until(() => Bubbles("Evento").Length == 2) - start, 1);
        s.Frames(180);
        Assert.Equal(3, Bubbles("Evento").Length);
        foreach (RectTransform b in Bubbles("Evento"))
        {
            var text = b.GetComponentInChildren<TextMeshProUGUI>();
            Assert.InRange(b.sizeDelta.x, 70, 150);
            Assert.InRange(Math.Abs(b.anchoredPosition.x), 0, 250);
            Assert.InRange(Math.Abs(b.anchoredPosition.y), 0, 150);
            Assert.Contains(text.text, s.eventTrigger.randomPhrasesLasai.Concat(s.eventTrigger.randomPhrasesHasarre));
            // Each bubble is 70 to 150 wide and its text box is 10 narrower: a 120-wide bubble
            // holds a 110-wide text.
            Assert.Equal(b.sizeDelta.x - 10, text.rectTransform.sizeDelta.x);
        }
    }

    [Fact]
    public void FaltaMucho()
    {
        Until(() => Bubbles("FaltaMucho").Length > 0);
        // The bubble's name ends in the current anger level, for example FaltaMucho0 at level 0.
        Assert.Equal("FaltaMucho" + AngerLevel.GetAngerLevel(), Bubbles("FaltaMucho").Single().gameObject.name);
    }

    [Fact]
    public void BubbleLooks()
    {
        s.Frames(60, -1);
        var bubble = (RectTransform)Bubbles("Mediana").Single();
        Assert.InRange(Math.Abs(bubble.localPosition.x), 0, 300);
        Assert.InRange(Math.Abs(bubble.localPosition.y), 0, 200);
        Assert.Contains("Sound: bubble", log.ToString());
        // The font size is 120 / 5 = 24.
        Assert.Equal(120 / 5, bubble.GetComponentInChildren<TMP_Text>().fontSize);
    }

    [Fact]
    public void DragAndThrow()
    {
        s.Frames(60, -1);
        Transform bubble = Bubbles("Mediana").Single();
        var drag = bubble.GetComponent<DraggableBubble>();
        // Dragged out and back in within two seconds, it stays.
        foreach (float x in new[] { 900, bubble.position.x })
        {
            var at = new UnityEngine.EventSystems.PointerEventData { position = new Vector2(x, bubble.position.y) };
            drag.OnPointerDown(at);
            drag.OnDrag(at);
            drag.OnPointerUp(at);
            // A minute of frames after each drag gives the two-second removal time a chance to act
            // if the bubble were treated as thrown.
            s.Frames(60);
        }
        s.Frames(120);
        Assert.Single(Bubbles("Mediana"));
        Vector3 from = bubble.position;
        s.Drag(from.x, from.y, from.x + 50, from.y);
        // A 50-pixel drag leaves the bubble at its start plus 40 + 1000/60, about 56.7 further
        // right.
        Assert.Equal(from.x + 40 + 1000 / 60f, bubble.position.x, 1);
        float step = bubble.position.x;
        s.Frames(1);
        step = bubble.position.x - step;
        float before = bubble.position.x;
        s.Frames(1);
        // The second frame's step is smaller but still positive, so the throw slows down without
        // stopping or turning back.
        Assert.InRange(bubble.position.x - before, 0.1f, step - 0.01f);
        float left = Until(() => bubble.position.x + 60 > 800);
        // The bubble must disappear about 2 seconds after its right edge, x + 60, passes 800.
        Assert.Equal(2, Until(() => Bubbles("Mediana").Length == 0) - left, 1);
    }

    [Fact]
    public void Pop()
    {
        s.Frames(60, -1);
        Transform animated = Bubbles("Mediana0").Single();
        // Three clicks pop a bubble; one with an Animator gets its pop flag set and is at scale
        // 0.1 at once.
        for (int i = 0; i < 3; i++) s.Click(animated.position.x, animated.position.y);
        Assert.True(animated.GetComponent<Animator>().GetBool("pop"));
        Assert.Equal(0.1f, animated.localScale.x, 3);
        s.Frames(20);
        Assert.Empty(Bubbles("Mediana"));
        s.Frames(90, -1);
        Transform plain = Bubbles("Lateral1").Single();
        for (int i = 0; i < 3; i++) s.Click(plain.position.x, plain.position.y);
        s.Frames(20);
        // A bubble without an Animator shrinks below 0.01 within 20 frames and is gone 20 frames
        // later.
        Assert.InRange(plain.localScale.x, 0, 0.01f);
        s.Frames(20);
        Assert.Empty(Bubbles("Lateral"));
    }

    [Fact]
    public void CabinLight()
    {
        // A click at 400,300 toggles the light and tilts the handle; a click at 100,100 must leave
        // the light alone.
        s.Click(400, 300);
        Assert.True(s.light.activeSelf);
        Assert.NotEqual(0, (s.handle.transform.localRotation * Vector3.up).x);
        s.Click(400, 300);
        Assert.False(s.light.activeSelf);
        s.Click(100, 100);
        Assert.False(s.light.activeSelf);
    }

    [Fact]
    public void Lanes()
    {
        s.Frames(950);
        Assert.Equal(s.car.transform.localPosition.z, s.lanes.transform.localPosition.z);
        // After 950 frames the lanes must match the car's z and heading, to 4 places.
        Assert.Equal((s.car.transform.rotation * Vector3.forward).x, (s.lanes.transform.rotation * Vector3.forward).x, 4);
        Assert.False(s.lanes.GetLeftMovement(0));
        Assert.True(s.lanes.GetLeftMovement(4));
        Assert.False(s.lanes.GetRightMovement(5));
        Assert.True(s.lanes.GetRightMovement(2));
        s.lanes.ModifyRoads(new() { true, true });
        Assert.Equal(6, s.lanes.roads.Count);
        // Two flags grow the road list to 6 and log an error line.
        Assert.Contains("ERROR", log.ToString());
    }

    [Fact]
    public void Anger()
    {
        // Select is lazy, so the calls to Call only happen when ToArray enumerates, one per
        // element: six calls read 0, 1, 1, 2, 2, 2.
        var levels = Enumerable.Range(0, 6).Select(_ => { AngerLevel.Call(); return AngerLevel.GetAngerLevel(); });
        Assert.Equal(new[] { 0, 1, 1, 2, 2, 2 }, levels.ToArray());
        s.Frames(60);
        // With anger at 2, one second covers 22 instead of the 20 that Drive's 40 in two seconds
        // gives.
        Assert.Equal(22, s.car.getPositionInSpline(), 0);
        new RoadScene();
        // Building a new scene resets the anger level to 0.
        Assert.Equal(0, AngerLevel.GetAngerLevel());
    }

    [Fact]
    public void SpeedStaysNearItsBounds()
    {
        s.Frames(330, 0, 1);
        Assert.Equal(90, s.camera.fieldOfView);
        float distance = s.car.getPositionInSpline();
        s.Frames(60, 0, 1);
        // Once the view is pinned at 90, one second covers 40 plus the anger level.
        Assert.Equal(40 + AngerLevel.GetAngerLevel(), s.car.getPositionInSpline() - distance, 0);
        s.Frames(60, 0, -1);
        Assert.True(s.camera.fieldOfView < 90);
    }

    [Fact]
    public void EventTriggerWithoutPrefabs()
    {
        s.eventTrigger.bubblePrefabs = new GameObject[0];
        s.Frames(400);
        // With no prefabs the trigger must log its complaint and raise no event bubble.
        Assert.Contains("bubblePrefabs' está vacío", log.ToString());
        Assert.Empty(Bubbles("Evento"));
    }
}
