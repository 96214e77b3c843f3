/*
 * Level-up result page. Start places a walking hero model and hides the effect. Init snapshots
 * five stats, applies experience, restores one meat, then writes a message listing each stat that
 * rose. It shows the new level and releases IsWait after one second. Finish restores the quest
 * name that Init hides.
 */
using System;
using UnityEngine;

public class QuestResultLevelup : QuestResultParts
{
    public GameObject lvUpEffect;
    public GameObject lvUpTextRoot;
    public UILabel lvUpText;

    public Transform modelTF;
    public UILabel message;

    ModelManager model;

    public override Pop_QuestResult.Status status
    {
        get { return Pop_QuestResult.Status.Levelup; }
    }

    void Update()
    {

    }

    protected override void Start()
    {
        base.Start();
        lvUpEffect.SetActive(false);

        var model = ModelManager.Generate("H002", modelTF);

        model.slope = Quaternion.AngleAxis(-5, Vector3.right);
        model.rot = Quaternion.AngleAxis(180, Vector3.up);
        model.scale = new Vector3(85f, 85f, 85f);
        model.StartAnim(ModelAnim.Walk);
        model.equipCtrl.Init(true);
    }

    public override void Init()
    {
        string messeage1 = "[000000]アレックスのレベルがあがった！\n";
        string messeage2 = "\n攻撃力が　{0} ([ff0000]+{1}[000000]) になった！";
        string messeage3 = "\n防御力が　{0} ([ff0000]+{1}[000000]) になった！";
        string messeage4 = "\nガッツが　{0} ([ff0000]+{1}[000000]) になった！";
        string messeage5 = "\nクリティカルが　{0} ([ff0000]+{1}[000000]) になった！";
        string messeage6 = "\n力が　{0} ([ff0000]+{1}[000000]) になった！";

        // Stats are read before ApplyExp so the differences below measure its effect.
        int preAtk = HeroData.userData.atk;
        int preDef = HeroData.userData.def;
        int preGuts = HeroData.userData.hero_guts_max;
        int preCrt = HeroData.userData.crt;
        int preWeight = HeroData.userData.weight;

        parent.ApplyExp();

        SoundUtil.soundUtil.PlayJingle(SoundUtil.JINGLE.jingle005);

        HeroData.RecoverMeat(1);

        int nowAtk = HeroData.userData.atk;
        int nowDef = HeroData.userData.def;
        int nowGuts = HeroData.userData.hero_guts_max;
        int nowCrt = HeroData.userData.crt;
        int nowWeight = HeroData.userData.weight;

        // Example: atk going from 40 to 43 adds the attack line with 43 and +3; a stat with no
        // gain or with a drop is left out.
        message.text =
                messeage1
                + (1 <= nowAtk - preAtk ? string.Format(messeage2, nowAtk, nowAtk - preAtk) : "")
                + (1 <= nowDef - preDef ? string.Format(messeage3, nowDef, nowDef - preDef) : "")
                + (1 <= nowGuts - preGuts ? string.Format(messeage4, nowGuts, nowGuts - preGuts) : "")
                + (1 <= nowCrt - preCrt ? string.Format(messeage5, nowCrt, nowCrt - preCrt) : "")
                + (1 <= nowWeight - preWeight ? string.Format(messeage6, nowWeight, nowWeight - preWeight) : "")
                + "\n肉が１回復した！";

        // Hidden while the level-up effect shows; Finish shows it again before handing control
        // back.
        parent.questName.cachedGameObject.SetActive(false);

        lvUpEffect.SetActive(true);
        lvUpText.text = HeroData.userData.level.ToString();

        StartCoroutine(IEnums.WaitTime(1f, delegate
        {
            IsWait = false;
        }));
    }

    public override void Finish(Action action)
    {
        parent.questName.cachedGameObject.SetActive(true);
        base.Finish(action);
    }
}
