/*
 * Logs each animation event with a timestamp, then forwards it to the receiver by calling
 * methodName through SendMessage; the receiver must be assigned.
 */
using UnityEngine;

public class AnimationEventHandlerProxy : MonoBehaviour {

    public MonoBehaviour receiver;
    public string methodName;

    public void OnAnimationEvent() { 
        Debug.LogFormat("{0} {1} - {2}: send message to animtaion handler {3} on {4} MonoBehaviour", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, this.name, methodName, receiver.name);
        receiver.SendMessage(methodName);
    }
}
