/*
 * Base contract for storing and retrieving a T, with outcomes delivered through callbacks rather
 * than return values.
 */
using System;
using UnityEngine;

namespace telvivik.fluffyfall.data
{
    public abstract class Saver<T>
        where T : new()
    {
        public abstract void Save(MonoBehaviour sceneObject, T data, Action<bool> callback);

        public abstract void Load(MonoBehaviour sceneObject, Action<bool, T> callback);

        protected Saver() { }
    }
}
