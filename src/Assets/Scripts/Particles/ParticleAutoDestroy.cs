using UnityEngine;

// Destroys its object once none of its particle systems plays any more
public class ParticleAutoDestroy : MonoBehaviour
{
    private ParticleSystem[] _systems;

    void Start()
    {
        _systems = GetComponentsInChildren<ParticleSystem>();
    }

    void Update()
    {
        foreach (ParticleSystem ps in _systems)
        {
            if (ps != null && ps.isPlaying)
            {
                return;
            }
        }
        Destroy(gameObject);
    }
}
