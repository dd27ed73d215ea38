/*
 * Keeps a last-in, first-out stack of back handlers. Once initialised, it checks the Escape key
 * every frame on the agent's coroutine, then pops and runs the most recently mapped handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using quarefen.core;
using UnityEngine;

namespace quarefen.services
{
    public class BackButtonService : Service
    {
        private Stack<Action> backActions;

        protected override void DoInit()
        {
            backActions = new Stack<Action>();

            agent.StartCoroutine(UpdateCoroutine());
        }

        public void MapBackButton(Action onBack)
        {
            backActions.Push(onBack);
        }

        public void PopLast()
        {
            // Unlike MapBackButton and ClearBackActions, this tolerates being called before DoInit
            // creates the stack.
            if(backActions != null && backActions.Count > 0)
            {
                backActions.Pop();
            }
        }

        public void ClearBackActions()
        {
            backActions.Clear();
        }

        IEnumerator UpdateCoroutine()
        {
            while (true)
            {
                yield return true;
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    if (backActions.Count > 0)
                    {
                        Action action = backActions.Pop();
                        // A mapped null action is popped and skipped.
                        action?.Invoke();
                    }
                }
            }
        }


    }
}
