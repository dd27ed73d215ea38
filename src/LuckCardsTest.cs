/*
 * A MonoBehaviour whose Start and Update are both empty, so it does nothing.
 */
using quarefen.core;
using telvivik.fluffyfall.gatcha;
using UnityEngine;

public class LuckCardsTest : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
