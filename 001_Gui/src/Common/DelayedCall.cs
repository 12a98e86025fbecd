/*
 * Runs an action after a delay through a coroutine on GameCore.Instance, first waiting for the end
 * of the frame and then for the delay in seconds, e.g. 1500 ms becomes 1.5 s; a null action is
 * skipped.
 */
using UnityEngine;
using System;
using System.Collections;

namespace Common
{
    public class DelayedCall
    {
        public static void SetTimeout(Action method, int delayInMilliseconds)
        {
            GameCore.Instance.StartCoroutine(_delayCall(method, delayInMilliseconds));
        }
 
        private static IEnumerator _delayCall(Action method, int delayInMilliseconds)
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(delayInMilliseconds / 1000f);

            if (null != method)
                method();
        }
    }
}
