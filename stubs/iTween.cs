// Stand-in for iTween (Bob Berkebile's tweening library): inert holder, not the real library.
// A tween is a component on its target, as in iTween; on its first Update it applies its end value
// at once, calls "onupdate" once with the end value, then "oncomplete" with "oncompleteparams",
// and removes itself. Stop removes pending tweens without callbacks. A looping tween stays until stopped.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad,
        easeOutQuad,
        easeInOutQuad,
        easeInCubic,
        easeOutCubic,
        easeInOutCubic,
        easeInQuart,
        easeOutQuart,
        easeInOutQuart,
        easeInQuint,
        easeOutQuint,
        easeInOutQuint,
        easeInSine,
        easeOutSine,
        easeInOutSine,
        easeInExpo,
        easeOutExpo,
        easeInOutExpo,
        easeInCirc,
        easeOutCirc,
        easeInOutCirc,
        linear,
        spring,
        easeInBounce,
        easeOutBounce,
        easeInOutBounce,
        easeInBack,
        easeOutBack,
        easeInOutBack,
        easeInElastic,
        easeOutElastic,
        easeInOutElastic,
        punch
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong
    }

    private string _kind;
    private Hashtable _args;
    private bool _done;

    public Hashtable Args
    {
        get { return _args; }
    }

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hashTable = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length - 1; i += 2)
        {
            hashTable.Add(args[i], args[i + 1]);
        }
        return hashTable;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "move");
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        Launch(target, args, "moveby");
    }

    public static void MoveBy(GameObject target, Vector3 amount, float time)
    {
        MoveBy(target, Hash("amount", amount, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "scale");
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        ScaleTo(target, Hash("scale", scale, "time", time));
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "rotate");
    }

    public static void RotateTo(GameObject target, Vector3 rotation, float time)
    {
        RotateTo(target, Hash("rotation", rotation, "time", time));
    }

    public static void RotateBy(GameObject target, Hashtable args)
    {
        Launch(target, args, "rotateby");
    }

    public static void FadeTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "fade");
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "value");
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween._done = true;
            Destroy(tween);
        }
    }

    public static int Count(GameObject target)
    {
        int count = 0;
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            if (!tween._done)
            {
                count++;
            }
        }
        return count;
    }

    public static int CountInChildren(GameObject target)
    {
        int count = 0;
        foreach (iTween tween in target.GetComponentsInChildren<iTween>())
        {
            if (!tween._done)
            {
                count++;
            }
        }
        return count;
    }

    private static void Launch(GameObject target, Hashtable args, string kind)
    {
        if (target == null || args == null)
        {
            return;
        }
        iTween tween = target.AddComponent<iTween>();
        tween._kind = kind;
        tween._args = args;
    }

    private void Update()
    {
        if (_done || IsLooping())
        {
            return;
        }
        _done = true;
        Complete();
        Destroy(this);
    }

    // A looping tween never ends: it stays (and counts) until stopped, changing nothing.
    private bool IsLooping()
    {
        if (!_args.Contains("looptype"))
        {
            return false;
        }
        object loopType = _args["looptype"];
        if (loopType is LoopType)
        {
            return (LoopType)loopType != LoopType.none;
        }
        string name = loopType as string;
        return name != null && name != "none";
    }

    private void Complete()
    {
        bool isLocal = _args.Contains("islocal") && (bool)_args["islocal"];
        Transform target = transform;
        object updateValue = null;
        switch (_kind)
        {
            case "move":
                if (_args.Contains("position"))
                {
                    Vector3 position = ReadVector3(_args["position"], "position");
                    if (isLocal)
                    {
                        target.localPosition = position;
                    }
                    else
                    {
                        target.position = position;
                    }
                }
                break;
            case "moveby":
                if (_args.Contains("amount"))
                {
                    target.Translate((Vector3)_args["amount"], Space.Self);
                }
                break;
            case "scale":
                if (_args.Contains("scale"))
                {
                    target.localScale = ReadVector3(_args["scale"], "scale");
                }
                break;
            case "rotate":
                if (_args.Contains("rotation"))
                {
                    Vector3 rotation = ReadVector3(_args["rotation"], "rotation");
                    if (isLocal)
                    {
                        target.localEulerAngles = rotation;
                    }
                    else
                    {
                        target.eulerAngles = rotation;
                    }
                }
                break;
            case "rotateby":
                if (_args.Contains("amount"))
                {
                    target.Rotate((Vector3)_args["amount"] * 360f, Space.Self);
                }
                break;
            case "fade":
                if (_args.Contains("alpha"))
                {
                    float alpha = Convert.ToSingle(_args["alpha"]);
                    foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>())
                    {
                        Color color = renderer.material.color;
                        color.a = alpha;
                        renderer.material.color = color;
                    }
                }
                break;
            case "value":
                updateValue = _args["to"];
                break;
        }

        if (_args.Contains("onupdate"))
        {
            GameObject updateTarget = _args.Contains("onupdatetarget") ? (GameObject)_args["onupdatetarget"] : gameObject;
            object updateParams = _kind == "value" ? updateValue : _args["onupdateparams"];
            CallBack(updateTarget, _args["onupdate"], updateParams);
        }
        if (_args.Contains("oncomplete"))
        {
            GameObject completeTarget = _args.Contains("oncompletetarget") ? (GameObject)_args["oncompletetarget"] : gameObject;
            CallBack(completeTarget, _args["oncomplete"], _args["oncompleteparams"]);
        }
    }

    private Vector3 ReadVector3(object value, string key)
    {
        Transform other = value as Transform;
        if (other != null)
        {
            if (key == "scale")
            {
                return other.localScale;
            }
            if (key == "rotation")
            {
                return other.eulerAngles;
            }
            return other.position;
        }
        return (Vector3)value;
    }

    private static void CallBack(GameObject target, object callback, object parameter)
    {
        string methodName = callback as string;
        if (target == null || methodName == null)
        {
            return;
        }
        target.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
    }
}
