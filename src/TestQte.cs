using UnityEngine;
using ValroVo.SceneObj;

public class TestQte : MonoBehaviour
{
    [SerializeField]
    SceneEffect effect;

	// Update is called once per frame
	void Update()
    {
        // The effect restarts on every press of K, with no check on whether it is already playing.
        if (Input.GetKeyDown(KeyCode.K))
        {
            effect.PlayEffect();
        }
    }
}
