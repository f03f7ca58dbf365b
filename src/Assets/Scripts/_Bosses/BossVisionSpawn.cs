/*
 * When its vision locks on, sends a SpawnEnemy request upward if the parent holds fewer than two
 * enemy AIs, then recounts and sends another if it holds fewer than three.
 */
using UnityEngine;

/// <summary>
/// Retrieve boss items / enemies when lockon vision
/// </summary>
public class BossVisionSpawn : MonoBehaviour 
{
    private void Start()
    {}

    private void Update()
    {}

    private void OnVisionLocked()
    {
        if(gameObject.transform.parent.gameObject.GetComponentsInChildren<EnemyAIBase>().Length < 2)
        {
            gameObject.SendMessageUpwards("SpawnEnemy", null, SendMessageOptions.DontRequireReceiver);
        }
        if(gameObject.transform.parent.gameObject.GetComponentsInChildren<EnemyAIBase>().Length < 3)
        {
            gameObject.SendMessageUpwards("SpawnEnemy", null, SendMessageOptions.DontRequireReceiver);
        }
    }
}
