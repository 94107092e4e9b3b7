/*
 * Highlights the earned stars of one section when the object wakes. Awake reads the record for
 * SectionID from the day or night table, chosen by BattleManager's current mode. TryGetValue
 * leaves starNum at 0 when there is no record, and only the first starNum images that are assigned
 * switch to the highlighted sprite.
 */
using DalneLio.Magnetism;
using UnityEngine;
using UnityEngine.UI;
using DalneLio.Magnetism.Battle;
using System.Collections.Generic;
using DG.Tweening;
using DalneLio;

/// <summary>
/// 章节星级显示
/// </summary>
public class SectionButtonStar : MonoBehaviour
{
    public Sprite tStarDisabled;//未达成星级
    public Sprite tStarHighlighted;//已达成星级
    public Image[] iStar;//当前显示的星级

    public int SectionID;//当前关卡ID
    public int starNum;//已达成星级数

    //取得已达成星级
    public void Awake()
    {
        PlayMode mode = BattleManager.Instance.CurrentPlayMode;
        Dictionary<int, int> tStarRecordDic;
        if( mode == PlayMode.Day)
        {
            tStarRecordDic = PlayerModel.Instance.DayStarRecordDic;
        }
        else
        {
            tStarRecordDic = PlayerModel.Instance.NightStarRecordDic;
        }
        tStarRecordDic.TryGetValue(SectionID, out starNum);
        for (int i = 0; i < starNum; i++)
        {
            if (iStar[i] != null)
            {
                iStar[i].sprite = tStarHighlighted;
            }
        }
    }


    void Start()
    {
    }

    void Update()
    {
    }
}
