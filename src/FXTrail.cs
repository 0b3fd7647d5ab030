/*
 * Scrolls the trail's texture sideways each frame from a random start offset, at speed times a
 * per-instance factor between 0.75 and 1.
 */
using UnityEngine;
public class FXTrail : MonoBehaviour
{
    /// <summary>
    /// The default of -1 scrolls toward negative x.
    /// </summary>
    public float speed = -1;
    public Renderer trail;

    Vector2 offset;
    float randSpeed;

    public void Start()
    {
        offset = new Vector2(Random.Range(-1f, 1f), 0);
        randSpeed = Random.Range(0.75f, 1f);    
    }

    public void Update()
    {
        offset += new Vector2(Time.deltaTime * randSpeed, 0) * speed;
        trail.material.mainTextureOffset = offset;
    }

}
