/*
 * Abstracts static calls on a Java class, either returning a typed result or taking arguments.
 */
using UnityEngine;
namespace Facebook.Unity.Mobile.Android
{
    internal interface IAndroidJavaClass
    {
        T CallStatic<T>(string methodName);
        void CallStatic(string methodName, params object[] args);
    }
}
