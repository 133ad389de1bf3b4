/*
 * Plays an intro animation and, once layer 0's current state reaches 99% of its length with no
 * transition running, calls the callback handed to StartDisplay. The check runs in Update, so the
 * callback fires again on every frame after that until StopDisplay deactivates the object.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Mono.Menus
{
  public class AnimatedIntroduction : MonoBehaviour
  {
    private UnityAction _callback;

    private Animator _animator;
    private Camera _renderCamera;

    private void Awake()
    {
      _animator = GetComponent<Animator>();
      RetrieveRenderCamera();
    }

    private void RetrieveRenderCamera()
    {
      Canvas canvas = GetComponentInChildren<Canvas>();
      if (canvas != null)
        _renderCamera = canvas.worldCamera;
    }

    private void Update()
    {
      // && binds tighter than ||, so a missing Animator alone is enough to fire the callback each
      // frame.
      if (_animator == null 
        || _animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.99f
        && !_animator.IsInTransition(0))
      {
        _callback?.Invoke();
      }
    }

    public void StartDisplay(UnityAction callback)
    {
      _callback = callback;
    }

    public void StopDisplay()
    {
      gameObject.SetActive(false);
    }

    public Camera RenderCamera
    {
      get { return _renderCamera; }
    }
  }
}
