using System.Collections;
using UnityEngine;

/// <summary>
/// Moves the main camera between its menu framing and the play framing above the player, follows
/// the slide and shakes on death. GameManager and PlayerController set the flags.
/// </summary>
public class CameraControl : MonoBehaviour
{
    public bool moveCamera;
    public bool cameraFollow;
    public bool cameraGameOver;
    public bool cameraReturn;

    public Vector3 menuPosition = new Vector3(0f, 10f, -10f);
    public Vector3 playOffset = new Vector3(0f, -3f, -10f);
    public float moveSpeed = 3f;
    public float shakeDuration = 0.5f;
    public float shakeAmount = 0.3f;

    Transform player;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        transform.position = menuPosition;
    }

    void Update()
    {
        if (cameraReturn)
        {
            moveCamera = false;
            transform.position = Vector3.Lerp(transform.position, menuPosition, moveSpeed * Time.deltaTime);

            if (Vector3.Distance(transform.position, menuPosition) < 0.05f)
            {
                transform.position = menuPosition;
                cameraReturn = false;
            }
        }
        else if (cameraFollow)
        {
            moveCamera = false;
            transform.position = player.position + playOffset;
        }
        else if (moveCamera)
        {
            transform.position = Vector3.Lerp(transform.position, player.position + playOffset, moveSpeed * Time.deltaTime);

            if (Vector3.Distance(transform.position, player.position + playOffset) < 0.05f)
            {
                moveCamera = false;
            }
        }
    }

    public void CameraDieShake()
    {
        StartCoroutine("Shake");
    }

    /// <summary>
    /// Shakes around the death framing, then holds it as the game-over framing.
    /// </summary>
    private IEnumerator Shake()
    {
        Vector3 origin = transform.position;

        for (float t = 0; t < shakeDuration; t += Time.deltaTime)
        {
            transform.position = origin + new Vector3(Random.Range(-shakeAmount, shakeAmount), Random.Range(-shakeAmount, shakeAmount), 0f);
            yield return null;
        }

        transform.position = origin;
        cameraGameOver = true;
    }
}
