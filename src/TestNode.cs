/*
 * A context-menu export that turns hand-placed marker objects into attack-position data. Each of
 * four behaviours has a middle-stage array and an end-stage array of parent transforms. The
 * children's local positions under each parent become one list, and each behaviour index maps to
 * two attack modes, middle first. The result is written as DragonSkeleton.json in the persistent
 * data path.
 */
using DG.Tweening;
using ValroVo;
using ValroVo.SceneObj;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class TestNode : MonoBehaviour
{
    [SerializeField]
    Transform[] behaviour0_0;
    [SerializeField]
    Transform[] behaviour0_1;
    [SerializeField]
    Transform[] behaviour1_0;
    [SerializeField]
    Transform[] behaviour1_1;
    [SerializeField]
    Transform[] behaviour2_0;
    [SerializeField]
    Transform[] behaviour2_1;
    [SerializeField]
    Transform[] behaviour3_0;
    [SerializeField]
    Transform[] behaviour3_1;

    [ContextMenu("OutputInfo")]
    void OutputInfo()
    {
        // Index i in both lists belongs to the same behaviour, so behaviourN_0 is paired with
        // behaviourN_1 in the loop below.
        List<Transform[]> behaviourStageMid = new List<Transform[]>() {
            behaviour0_0,
            behaviour1_0,
            behaviour2_0,
            behaviour3_0
        };

        List<Transform[]> behaviourStageEnd = new List<Transform[]>()
        {
            behaviour0_1,
            behaviour1_1,
            behaviour2_1,
            behaviour3_1
        };

        DragonSkeletonSkillInfos dSkillInfos = new DragonSkeletonSkillInfos();
        // The bound of 4 matches the four entries in each stage list, so any extra stage arrays
        // would also need this bound raised to be exported.
        for (int i = 0; i < 4; ++i)
        {
            List<BossDSAttackMode> infolist = new List<BossDSAttackMode>();

            //中间过程
            BossDSAttackMode info;
            info = new BossDSAttackMode();
            Transform[] arrfather = behaviourStageMid[i];
            int fatherlength = arrfather.Length;
            info.positions = new List<List<Vector3>>();
            // Builds one inner list per parent transform, holding its children's local positions
            // in hierarchy order; a parent with no children adds an empty list. Example: parents
            // with 3 and 2 children give lists of 3 and 2 vectors.
            for (int f = 0; f < fatherlength; ++f)
            {
                int childlength = arrfather[f].childCount;
                List<Vector3> listchild = new List<Vector3>();
                for (int c = 0; c < childlength; ++c)
                {
                    var child = arrfather[f].GetChild(c);
                    listchild.Add(child.localPosition);
                }

                info.positions.Add(listchild);
            }
            infolist.Add(info);

            //最终过程
            BossDSAttackMode info2;
            info2 = new BossDSAttackMode();
            Transform[] arrfather2 = behaviourStageEnd[i];
            int fatherlength2 = arrfather2.Length;
            info2.positions = new List<List<Vector3>>();
            for (int f = 0; f < fatherlength2; ++f)
            {
                int childlength2 = arrfather2[f].childCount;
                List<Vector3> listchild = new List<Vector3>();
                for (int c = 0; c < childlength2; ++c)
                {
                    var child = arrfather2[f].GetChild(c);
                    listchild.Add(child.localPosition);
                }

                info2.positions.Add(listchild);
            }
            infolist.Add(info2);

            // Keys are the behaviour index from 0 to 3, and each value holds the middle mode
            // followed by the end mode.
            dSkillInfos.skillInfo.Add(i, infolist);
        }
        var savePath = string.Format("{0}/DragonSkeleton.json", Application.persistentDataPath);
        Debug.Log(savePath);
        // CreateText creates the file or overwrites an existing one, so each export replaces the
        // previous JSON.
        using (var streamWriter = new FileInfo(savePath).CreateText())
        {
            //输出json
            streamWriter.WriteLine(Newtonsoft.Json.JsonConvert.SerializeObject(dSkillInfos));
        }
    }
}
