/*
 * Left click plays the effect and right click stops it; if both are pressed in the same frame,
 * only play runs.
 */
using UnityEngine;
using ValroVo.SceneObj;

public class TestParticleSystem : MonoBehaviour
{

    [SerializeField]
    SceneEffect effect;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            effect.PlayEffect();
        }
        else if (Input.GetMouseButtonDown(1))
        {
            effect.StopEffect();
        }
    }
}
