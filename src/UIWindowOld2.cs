/*
 * Base window that opens and closes by playing the "open" and "close" Animator states on layer 0,
 * logging each step. OnOpen and OnClose only log. All four methods are virtual.
 */
using UnityEngine;

public class UIWindowOld2 : MonoBehaviour {

	public Animator anim;

	public virtual void Open()
	{
		Debug.LogFormat("{0} {1} - {2}: open window", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, name);
		// A normalized time of 0 restarts the state even when it is already playing.
		anim.Play("open", 0, 0f);
	}

	//метод - колбэк для анимации
	public virtual void OnOpen()
	{
		Debug.LogFormat("{0} {1} - {2}: window is opened", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, name);		
	}

	public virtual void Close()
	{
		Debug.LogFormat("{0} {1} - {2}: close window", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, name);
		anim.Play("close", 0, 0f);
	}

	//метод - колбэк для анимации
	public virtual void OnClose()
	{
		Debug.LogFormat("{0} {1} - {2}: window is closed", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name, name);
	}
}
