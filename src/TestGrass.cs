using UnityEngine;
using UnityEngine.UI;
using ValroVo;
using ValroVo.SceneObj;

public class TestGrass : MonoBehaviour
{
	[SerializeField]
    Image img;

    Material mMaterial;

    // Start is called before the first frame update
    void Start()
    {
        Material loaded;
        // If loading fails, mMaterial stays null and pressing A leaves the image on its default
        // material.
        if (LoadHelper.LoadRes<Material>(Global.ShaderGSDirPath, "GrassShake", out loaded))
        {
            mMaterial = loaded;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // A applies the grass material and D clears it; A wins when both are pressed in the same
        // frame.
        if (Input.GetKeyDown(KeyCode.A))
        {
            img.material = mMaterial;
        }
        else if (Input.GetKeyDown(KeyCode.D))
        {
            img.material = null;
        }
    }
}
