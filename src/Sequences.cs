/*
 * Builds a sequence that rises while rotating, then squashes, with a sideways move spanning the
 * whole sequence, played four times yoyo.
 */
using UnityEngine;
using DG.Tweening;

public class Sequences : MonoBehaviour {
  public Transform target;

  void Start () {
    Sequence tweenSequence = DOTween.Sequence();

    tweenSequence.Append (target.DOMoveY (2, 1));


    tweenSequence.Join (target.DORotate (new Vector3 (0, 135, 0), 1));

    tweenSequence.Append (target.DOScaleY (0.2f, 1));

    // At this point Duration() is 2 (1 joined pair plus 1 scale), so the +4 X move lasts the whole
    // sequence.
    tweenSequence.Insert (0, target.DOMoveX (4, tweenSequence.Duration()).SetRelative ());

    tweenSequence.SetLoops (4, LoopType.Yoyo);
  }
}
