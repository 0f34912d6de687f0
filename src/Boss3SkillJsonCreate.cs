/*
 * Editor helper that reads boss, bomb and soldier positions from Transforms set in the inspector
 * and writes them to BrownShark.json under Application.persistentDataPath. OutputInfo runs from
 * the component's context menu and builds one attack mode for each index 0 to 3. Each mode holds
 * that index's boss position, its bomb positions and two lines of call points. A call point is
 * tagged Bomb when its Transform has an Image component and Soldier otherwise.
 */
using System.Collections.Generic;
using System.IO;
using ValroVo.SceneObj;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class Boss3SkillJsonCreate : MonoBehaviour
{
    [SerializeField] private Transform[] soldierPositions0_0;
    [SerializeField] private Transform[] soldierPositions0_1;
    [SerializeField] private Transform[] soldierPositions1_0;
    [SerializeField] private Transform[] soldierPositions1_1;
    [SerializeField] private Transform[] soldierPositions2_0;
    [SerializeField] private Transform[] soldierPositions2_1;
    [SerializeField] private Transform[] soldierPositions3_0;
    [SerializeField] private Transform[] soldierPositions3_1;
    [SerializeField] private Transform[] bossPositions;
    [SerializeField] private Transform[] bombPositions0;
    [SerializeField] private Transform[] bombPositions1;
    [SerializeField] private Transform[] bombPositions2;
    [SerializeField] private Transform[] bombPositions3;

    [ContextMenu("OutputInfo")]
    private void OutputInfo()
    {
        // Index i pairs the _0 and _1 arrays for mode i. These become the two lines in positions.
        Dictionary<int, Transform[][]> SoldierPositionsList = new Dictionary<int, Transform[][]>()
        {
            {0, new Transform[][] {soldierPositions0_0, soldierPositions0_1}},
            {1, new Transform[][] {soldierPositions1_0, soldierPositions1_1}},
            {2, new Transform[][] {soldierPositions2_0, soldierPositions2_1}},
            {3, new Transform[][] {soldierPositions3_0, soldierPositions3_1}},
        };

        Dictionary<int, Transform[]> BombPositionsList = new Dictionary<int, Transform[]>()
        {
            { 0, bombPositions0 },
            { 1, bombPositions1 },
            { 2, bombPositions2 },
            { 3, bombPositions3 },
        };

        BrownSharkSkillInfos brownSharkSkillInfos= new BrownSharkSkillInfos();

        // The count is fixed at four, so bossPositions needs at least four entries or indexing it
        // throws IndexOutOfRangeException.
        for(int i = 0; i < 4; i++)
        {
            BossBrownSharkAttackMode brownSharkAttackMode = default(BossBrownSharkAttackMode);
            // Uses localPosition, which is relative to the parent Transform, not a world position.
            brownSharkAttackMode.bossPosition = bossPositions[i].localPosition;
            brownSharkAttackMode.bombPositions = new List<Vector3>();
            foreach (var position in BombPositionsList[i])
            {
                brownSharkAttackMode.bombPositions.Add(position.localPosition);
            }

            var targetPositions = SoldierPositionsList[i];
            brownSharkAttackMode.positions = new List<List<BSCallInfo>>();
            for (int line = 0; line < targetPositions.Length; line++)
            {
                List<BSCallInfo> callInfos = new List<BSCallInfo>();
                for (int index = 0; index < targetPositions[line].Length; index++)
                {
                    var callPosition = targetPositions[line][index];
                    BSCallInfo callInfo = new BSCallInfo()
                    {
                        type = callPosition.TryGetComponent<Image>(out var _) ? BSCallInfoType.Bomb : BSCallInfoType.Soldier,
                        position = callPosition.localPosition,
                    };
                    callInfos.Add(callInfo);
                }
                brownSharkAttackMode.positions.Add(callInfos);
            }
            brownSharkSkillInfos.skillInfo.Add(i, brownSharkAttackMode);
        }

        var savePath = $"{Application.persistentDataPath}/BrownShark.json";
        // Logs the full path so the generated file can be located.
        Debug.Log(savePath);
        FileInfo t = new FileInfo(savePath);
        // CreateText overwrites any existing BrownShark.json.
        using (StreamWriter sw = t.CreateText())
        {
            sw.WriteLine(JsonConvert.SerializeObject(brownSharkSkillInfos));
        }
    }
}
