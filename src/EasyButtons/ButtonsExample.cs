/*
 * Example component where each method is marked with a different ButtonMode and writes either the
 * object's name or a fixed message to the Unity console.
 */
using UnityEngine;

namespace EasyButtons
{
    public class ButtonsExample : MonoBehaviour
    {
        [Button(ButtonMode.AlwaysEnabled)]
        public void SayMyName()
        {
            Debug.Log(name);
        }

        [Button(ButtonMode.DisabledInPlayMode)]
        protected void SayHelloEditor()
        {
            Debug.Log("Hello from edit mode");
        }

        [Button(ButtonMode.EnabledInPlayMode)]
        private void SayHelloInRuntime()
        {
            Debug.Log("Hello from play mode");
        }
    }
}
