/*
 * Plays the gacha opening animation, chooses its sequence from the rarity of the newly drawn
 * items, and then hands over to the GachaResult sequence. Awake picks a pattern number from the
 * drawn items, preloads their card textures, shows one capsule, and queues animation steps in
 * animRoute. Start adds the two character models, wires their shadows, and starts NextAnim.
 * NextAnim sets each step's id on every collected Animator, starts a matching sound coroutine, and
 * waits for the longest clip or a tap. It then repeats until the queue is empty, fades out to
 * white and changes sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Seq_GachaAnim : SeqBase
{
    /// <summary>
    /// Filled in Start after the two models are added; NextAnim drives all of these together
    /// through the "AnimId" integer parameter.
    /// </summary>
    Animator[] gachaAnims;

    //出現するキャラなど
    Queue<ModelAnim> animRoute;

    ModelEquipControllerHero KoA;
    ModelEquipControllerMaster Master;

    public GameObject KoA_Root;
    public GameObject KoA_Prefab;
    public GameObject Master_Root;
    public GameObject Master_Prefab;

    public Camera camera_gacha;//カードなどを表示するUI用

    /// <summary>
    /// Indexed by rarity in GachaPattern; only the capsule for the deciding rarity is activated.
    /// </summary>
    public GameObject[] capsules;

    protected override void Awake()
    {
        base.Awake();
        main.Instance.ShowTopStatus(false);
        main.Instance.ShowBottomMenu(false, true);
        main.Instance.HideBackGropund();

        // Runs in Awake so the queue already exists when Start calls NextAnim.
        CreateAnimRoute();
    }

    protected override void Start()
    {
        base.Start();

        // Both models are instantiated before their components are looked up; the bone and shadow
        // names below must exist in each prefab or the lookups yield nothing usable.
        GameObject assetKoA = NGUITools.AddChild(KoA_Root, KoA_Prefab);
        KoA = assetKoA.GetComponent<ModelEquipControllerHero>();
        GameObject assetMaster = NGUITools.AddChild(Master_Root, Master_Prefab);
        Master = assetMaster.GetComponent<ModelEquipControllerMaster>();

        // Each root's shadow controller is pointed at the added model's pelvis bone and its circle
        // shadow.
        GachaShadowController KoAController = KoA_Root.GetComponent<GachaShadowController>();
        KoAController.target = Util.Find(assetKoA.gameObject, "Bone Pelvis", true).transform;
        KoAController.shadow = Util.Find(assetKoA.gameObject, "circleShadow", true).transform;

        GachaShadowController MasterController = Master_Root.GetComponent<GachaShadowController>();
        MasterController.target = Util.Find(assetMaster.gameObject, "Bone Pelvis", true).transform;
        MasterController.shadow = Util.Find(assetMaster.gameObject, "circleShadow", true).transform;

        //親を一時的に解除する（ガチャは世界が違うので）
        Transform current = transform;
        // With the parent removed, localPosition is world position, so the object lands at world
        // (0,100,0) with unit scale.
        Transform parent = current.parent;
        current.parent = null;

        //座標、回転情報をリセット
        transform.localScale = Vector3.one;
        transform.localPosition = new Vector3(0, 100, 0);

        // Reassigning parent keeps the world pose just set, so only the hierarchy is restored.
        current.parent = parent;

        // Collected after the models are added, so any Animator already beneath this object is
        // included.
        gachaAnims = GetComponentsInChildren<Animator>();

        KoA.Init(true, false);
        KoA.SetBillBoardCamera(camera_gacha);

        Master.Init(true, false);

        SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se114, false);

        // Starts the chain; each later step is started by the previous one's completion callback.
        NextAnim();
    }

    //どのアニメーションが流れるか決める
    int GachaPattern()
    {
        //「最も」レアリティの高いアイテムで判断し、pattern値を返す
        List<ItemManager.ItemRow> item_list = ItemManager.getNewItemListGacha();
        // The list is sorted by rarity so that its first element decides the pattern below.
        item_list = ItemManager.Sort(item_list, ItemSortType.Rare, false);

        item_list.ForEach(item =>
            {
                ItemData.Row item_row = item.getItemData();
                //最も高い物を表示させるので、ここでカードも読み込んでおく
                CardDataLoaderManager.Instance.GetTexture("card_" + item_row.icon_spr_name, (Texture tex) => { }, false);
                CardDataLoaderManager.Instance.GetTexture("icon_" + item_row.icon_spr_name, (Texture tex) => { }, false);
                ItemData.SeriesData series = item.getEquipData().getSeriesData();
                if (series != null)
                {
                    // The illustration is requested only for series below 1000 at rarity S or
                    // higher; series 7 gives "card_illust_007".
                    if ((series.series < 1000) && (item_row.GetRarity() >= ItemData.Row.Rarity.S))
                    {
                        CardDataLoaderManager.Instance.GetTexture("card_illust_" + string.Format("{0:D3}", series.series), (Texture tex) => { }, false);
                    }
                }
            });

        //重要なのは一番高いレアリティ
        ItemData.Row.Rarity rare = item_list[0].getItemData().GetRarity();

        // The rarity of the first sorted item selects the pattern, and the list must be non-empty.
        // N gives 0, N_Plus 5, R 4, S 7, SS 1, and any other rarity 0.
        int anim_num;

        switch (rare)
        {
            case ItemData.Row.Rarity.N:
                anim_num = 0;
                break;
            case ItemData.Row.Rarity.N_Plus:
                anim_num = 5;
                break;
            case ItemData.Row.Rarity.R:
                anim_num = 4;
                break;
            case ItemData.Row.Rarity.S:
                anim_num = 7;
                break;
            case ItemData.Row.Rarity.SS:
                anim_num = 1;
                break;
            default:
                anim_num = 0;
                break;
        }

        // The capsule index is the rarity's enum value minus one, so value 1 selects the first
        // capsule.
        capsules[(int)rare - 1].SetActive (true);

        return anim_num;
    }

    //演出のパターンを作る
    void CreateAnimRoute()
    {
        int pattern = GachaPattern();

        //パターンが6以下の場合はKoAを出す.
        animRoute = new Queue<ModelAnim>();

        // Every route begins with this step and ends with the small emit step; at most two steps
        // come between.
        animRoute.Enqueue(ModelAnim.GachaAtackJean);//"Atack_Jean");

        // Of the values GachaPattern returns, only 7 (rarity S) skips this step.
        if (pattern <= 6)
        {
            animRoute.Enqueue(ModelAnim.GachaAtackKoA);//"Atack_KoA");
        }

        // The divisor 6 and 2 map the pattern to a wake-up step: 0 gives (-1%6)/2 = 0 (High), 1
        // gives 0 (High), 4 gives 3/2 = 1 (Normal), 5 gives 4/2 = 2 (Low), and 7 gives 6%6 = 0
        // (High).
        switch ((((pattern - 1) % 6) / 2))
        {
            case 0:
                animRoute.Enqueue(ModelAnim.GachaAwakeHigh);//"Awake_High");
                break;
            case 1:
                animRoute.Enqueue(ModelAnim.GachaAwakeNormal);//"Awake_Normal");
                break;
            case 2:
                animRoute.Enqueue(ModelAnim.GachaAwakeLow);//"Awake_Low");
                break;
        }

        animRoute.Enqueue(ModelAnim.GachaEmitSmall);//"Emit_Small");
    }

    void NextAnim()
    {
        // An empty queue ends the animation and leads to the fade below.
        if (animRoute.Count > 0)
        {
            ModelAnim anim = animRoute.Dequeue();

            foreach (Animator gachaAnim in gachaAnims)
            {
                // The same id goes to every Animator, so all of them switch steps together.
                gachaAnim.SetInteger("AnimId", (int)anim);
            }

            switch (anim)
            {
                case ModelAnim.GachaAtackJean:
                    // Coroutines are started by name so that the StopCoroutine calls below can
                    // stop them by the same names.
                    StartCoroutine("seGachaAtackJean");
                    break;
                case ModelAnim.GachaAtackKoA:
                    StartCoroutine("seGachaAtackKoA");
                    break;
                case ModelAnim.GachaAwakeHigh:
                    StartCoroutine("seGachaAwakeHigh");
                    break;
                case ModelAnim.GachaAwakeNormal:
                    StartCoroutine("seGachaAwakeNormal");
                    break;
                case ModelAnim.GachaAwakeLow:
                    StartCoroutine("seGachaAwakeLow");
                    break;
                case ModelAnim.GachaEmitSmall:
                    StartCoroutine("seGachaEmitSmall");
                    break;
            }

            // The clip lengths are read inside the delegate passed to IEnums.NextFrame, not on the
            // same line that sets AnimId, and the longest layer-0 state length becomes the wait
            // time.
            StartCoroutine(IEnums.NextFrame(
                    delegate()
                    {
                        float nextTimer = 0.0f;

                        foreach (Animator gachaAnim in gachaAnims)
                        {
                            float time = gachaAnim.GetCurrentAnimatorStateInfo(0).length;

                            if (time > nextTimer)
                            {
                                nextTimer = time;
                            }
                        }

                        // Each check subtracts the frame time; the step ends when the timer
                        // reaches zero or on a mouse press, which skips the rest of the step.
                        StartCoroutine(IEnums.WaitFlag(
                            delegate()
                            {
                                nextTimer -= Time.deltaTime;
                                bool is_end = ((nextTimer <= 0f) || Input.GetMouseButtonDown(0));
                                //MouseDown時はSE停止
                                if (is_end)
                                {
                                    // All six sound coroutines are stopped, whichever is running,
                                    // so a skipped step leaves no delayed sounds behind; NextAnim
                                    // then runs again.
                                    StopCoroutine("seGachaAtackJean");
                                    StopCoroutine("seGachaAtackKoA");
                                    StopCoroutine("seGachaAwakeHigh");
                                    StopCoroutine("seGachaAwakeNormal");
                                    StopCoroutine("seGachaAwakeLow");
                                    StopCoroutine("seGachaEmitSmall");
                                }
                                return is_end;
                            },
                            NextAnim,
                            true));
                    }
            ));
        }
        else
        {
            // The scene changes only after the white fade-out finishes.
            FadeManager.Instance.Fade(FadeManager.FadeType.FADE_OUT_WHITE, delegate()
            {
                ChangeSequence("GachaResult");
            }, 0);
        }
    }

    System.Collections.IEnumerator seGachaAtackJean()
    {
        // The second sound comes 7.9 seconds after the step starts, 7.4 plus 0.5.
        yield return new WaitForSeconds(7.4f);
        SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se115, false);

        yield return new WaitForSeconds(0.5f);
        SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se116, false);

        yield return null;
    }

    System.Collections.IEnumerator seGachaAtackKoA()
    {
        yield return new WaitForSeconds(0.5f);
        SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se117, false);

        yield return new WaitForSeconds(0.3f);
        SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se118, false);

        yield return null;
    }

    /// <summary>
    /// The High and Normal steps play the same sound.
    /// </summary>
    System.Collections.IEnumerator seGachaAwakeHigh()
    {
        SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se119, false);

        yield return null;
    }

    System.Collections.IEnumerator seGachaAwakeNormal()
    {
        SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se119, false);

        yield return null;
    }

    /// <summary>
    /// The Low step plays no sound, but still exists so the shared start and stop logic covers it.
    /// </summary>
    System.Collections.IEnumerator seGachaAwakeLow()
    {
        yield return null;
    }

    System.Collections.IEnumerator seGachaEmitSmall()
    {
        // The second sound follows 2.2 seconds after the first.
        SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se120, false);

        yield return new WaitForSeconds(2.2f);
        SoundUtil.soundUtil.PlaySe(SoundUtil.SE.se121, false);

        yield return null;
    }
}
