/*
 * Starts two endless yoyo tweens moving each cube by (-2,2,0) from its start and back, through a
 * shortcut and through DOTween.To.
 */
using UnityEngine;
using DG.Tweening;

public class Basics : MonoBehaviour {
  public Transform cubeA, cubeB;

  void Start () {
    DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

    cubeA.DOMove (new Vector3 (-2, 2, 0), 1)
         .SetRelative ()
         .SetLoops (-1, LoopType.Yoyo);

    DOTween.To (() => cubeB.position, x => cubeB.position = x, new Vector3 (-2, 2, 0), 1)
                .SetRelative ()
                .SetLoops (-1, LoopType.Yoyo);
  }
}
