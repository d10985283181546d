/*
 * A court target that can be recoloured, scaled and given a lifetime. It is removed when
 * BallCollision is called on it, after it plays its hit sound, or by TimeOut once the time set by
 * SetTTL has passed.
 */
using UnityEngine;

public class Target : MonoBehaviour
{
    public Renderer targetRenderer;
    public AudioSource SNDSpawn;
    public AudioSource SNDHit;

    // the points the hit was worth and the streak it multiplies by
    private void BallCollision(int[] result)
    {
        SNDHit.Play();
        Destroy(gameObject);
    }

    public void ChangeColorTo(Color newColor)
    {
        targetRenderer.material.color = newColor;
    }

    public void ChangeToRandomColor()
    {
        ChangeColorTo(new Color(Random.value, Random.value, Random.value));
    }

    public void PlaySpawnSound()
    {
        SNDSpawn.Play();
    }

    public void SetScale(float newScale)
    {
        transform.localScale = new Vector3(newScale, newScale, newScale);
    }

    public void SetTTL(float timeToLive)
    {
        Invoke("TimeOut", timeToLive);
    }

    private void TimeOut()
    {
        Destroy(gameObject);
    }
}
