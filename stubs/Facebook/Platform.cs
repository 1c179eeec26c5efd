// Stand-in for the Facebook SDK for Unity 6.x platform layer that src/Facebook/IOSFacebookLoader.cs
// names: the IFacebook interface, the iOS component and FBComponentFactory, which keeps the SDK's
// components on one persistent GameObject. None of them is used headless beyond existing.
using UnityEngine;

namespace Facebook
{
    public interface IFacebook { }

    public class IOSFacebook : MonoBehaviour, IFacebook { }

    public class FBComponentFactory
    {
        public const string gameObjectName = "UnityFacebookSDKPlugin";

        static GameObject facebookGameObject;

        public enum IfNotExist { AddNew, ReturnNull }

        public static T GetComponent<T>(IfNotExist ifNotExist = IfNotExist.AddNew) where T : MonoBehaviour
        {
            if (facebookGameObject == null)
            {
                facebookGameObject = new GameObject(gameObjectName);
                Object.DontDestroyOnLoad(facebookGameObject);
            }
            T component = facebookGameObject.GetComponent<T>();
            if (component == null && ifNotExist == IfNotExist.AddNew) component = facebookGameObject.AddComponent<T>();
            return component;
        }
    }
}
