// Stand-in for the Unity engine's camera, canvas, sound, animation, scenes and Input System, and for
// TextMesh Pro, written from what these scripts call so that they run on .NET. Not their code: no
// renderer, no audio device; Play prints the clip's name, and the host sets the input's values.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 800, height = 600;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        public Ray ScreenPointToRay(Vector3 position)
        {
            float h = (float)System.Math.Tan(fieldOfView * System.Math.PI / 360);
            var dir = new Vector3((2 * position.x / Screen.width - 1) * h * Screen.width / Screen.height, (2 * position.y / Screen.height - 1) * h, 1);
            return new Ray(transform.position, transform.rotation * dir);
        }
    }

    // A screen-space canvas: the host gives its RectTransform the screen's size, centred on the
    // screen, so that screen points are its world points.
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Vector2 size => new Vector2(width, height);
    }

    // Anchored at the centre of its parent, pivot in its middle.
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);

        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.x, r.y, 0));
            corners[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0));
            corners[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0));
            corners[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0));
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public void Play() => System.Console.WriteLine("Sound: " + clip?.name);
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools;
        public void SetBool(string name, bool value) => (bools ??= new Dictionary<string, bool>())[name] = value;
        public bool GetBool(string name) => bools != null && bools.TryGetValue(name, out bool value) && value;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // No scene is written: loading one ends the running scene, and its name is kept here.
        public static string loaded;
        public static void LoadScene(string sceneName) => loaded = sceneName;
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
    }
}

namespace UnityEngine.InputSystem
{
    public class InputActionAsset
    {
        List<InputAction> actions;
        public InputActionAsset(params string[] names) => actions = names.Select(n => new InputAction { name = n }).ToList();
        public void Enable() => actions.ForEach(a => a.enabled = true);
        public InputAction FindAction(string name) => actions.FirstOrDefault(a => a.name == name);
    }

    public class InputAction
    {
        public string name;
        internal bool enabled;
        object value;
        int pressed = -1;

        public T ReadValue<T>() where T : struct => enabled && value is T v ? v : default;
        public bool triggered => enabled && pressed == Time.frameCount;

        // The host's side: the value held from now on; a press is triggered in the next frame.
        public void Set(object value) => this.value = value;
        public void Press() => pressed = Time.frameCount + 1;
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions { Center }

    public class TMP_Text : Behaviour
    {
        public string text = "";
        public float fontSize = 36;
    }

    public class TextMeshProUGUI : TMP_Text
    {
        public bool enableAutoSizing;
        public Vector4 margin;
        public TextAlignmentOptions alignment;
        public RectTransform rectTransform => GetComponent<RectTransform>();

        // Roughly: a character takes half the font size across and the size down; auto-sizing may
        // shrink the font to 10.
        public bool isTextOverflowing
        {
            get
            {
                float size = enableAutoSizing ? 10 : fontSize;
                return text.Length * size * size / 2 > (rectTransform.sizeDelta.x - margin.x - margin.z) * (rectTransform.sizeDelta.y - margin.y - margin.w);
            }
        }
    }
}

// Named by the scripts' using lines; nothing in them is called.
namespace UnityEngine.UI { }
namespace UnityEngine.UIElements { }
namespace UnityEngine.SocialPlatforms.Impl { }
