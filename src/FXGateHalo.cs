/*
 * Scrolls the renderer's main texture horizontally at speed units per second, animating the halo
 * by shifting its texture offset.
 */
using UnityEngine;

public class FXGateHalo : MonoBehaviour
{
	public float speed;

	public MeshRenderer m_renderer;

	private Vector2 m_offset;

	public void Start()
	{
		m_offset = m_renderer.material.GetTextureOffset("_MainTex");
	}
	
	void Update()
	{
		m_offset.x -= Time.deltaTime * speed;

		m_renderer.material.SetTextureOffset("_MainTex", m_offset);
    }
}
