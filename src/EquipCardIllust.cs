/*
 * Builds an equipment card from stacked textures and plays a reveal effect. Init clears and hides
 * four layers, then requests each needed texture from CardDataLoaderManager. It counts outstanding
 * requests in loadCnt and yields until every callback has decremented it. Cards whose series is
 * below 1000 with rarity of at least 4 get an illustration plus a series background; the others
 * get a rarity background. Effect resets the layers through OnDisable and, only when the
 * illustration is shown, runs EffectCoroutine, which scales down and fades in the equip layer
 * above its base depth.
 */
using UnityEngine;
using System.Collections;

public class EquipCardIllust : MonoBehaviour
{
    public UITexture background, illust, equip, frame;
    public UISprite white_effect;
    public ItemData.Row data;

    int equipDepth = 0;
    UIAtlas equipAtlas;
    UIAtlas illustAtlas;

    /// <summary>
    /// Requests still awaiting their callback; each request increments it before the call and
    /// decrements it inside the callback.
    /// </summary>
    int loadCnt = 0;

    public bool IsLoading { get { return loadCnt > 0; } }

    public IEnumerator Init(ItemData.Row data)
    {
        // Only logs; the new load proceeds and shares loadCnt with the unfinished one.
        if (IsLoading)
        {
            Debug.LogError("other item loading : [loading : " + this.data.item_id + "] [overwrite : " + data.item_id + "]");
        }
        this.data = data;
        equip.mainTexture = null;
        equip.cachedGameObject.SetActive(false);
        illust.mainTexture = null;
        illust.cachedGameObject.SetActive(false);
        background.mainTexture = null;
        background.cachedGameObject.SetActive(false);
        frame.mainTexture = null;
        frame.cachedGameObject.SetActive(false);

        // Captures the equip layer's designed depth once, so the +5 raise in EffectCoroutine can
        // be undone later.
        if (0 == equipDepth)
        {
            equipDepth = equip.depth;
        }

        var equipData = ItemData.getEquipData(data.item_id);
        if (null != equipData)
        {
            equip.cachedGameObject.SetActive(true);
            ++loadCnt;
            CardDataLoaderManager.Instance.GetTexture("card_" + data.icon_spr_name, delegate (Texture tex)
            {
                equip.mainTexture = tex;
                loadCnt--;
            });

            var seriesData = equipData.getSeriesData();
            // Example: series 12 at rarity 4 loads "card_illust_012" and "card_illustBG_012";
            // series 1000 or rarity 3 falls through to "card_bg_3_DZ".
            if (null != seriesData && seriesData.series < 1000 && 4 <= (int)data.GetRarity())
            {

                ++loadCnt;
                illust.cachedGameObject.SetActive(true);
                CardDataLoaderManager.Instance.GetTexture(string.Format("card_illust_{0:D3}", seriesData.series), delegate (Texture tex)
                {
                    illust.mainTexture = tex;
                    loadCnt--;
                });

                ++loadCnt;
                background.cachedGameObject.SetActive(true);
                CardDataLoaderManager.Instance.GetTexture(string.Format("card_illustBG_{0:D3}", seriesData.series), delegate (Texture tex)
                {
                    background.mainTexture = tex;
                    loadCnt--;
                });
            }
            else
            {
                ++loadCnt;
                background.cachedGameObject.SetActive(true);
                CardDataLoaderManager.Instance.GetTexture(string.Format("card_bg_{0:D1}_DZ", data.rarity), delegate (Texture tex)
                {
                    background.mainTexture = tex;
                    loadCnt--;
                });
            }

            ++loadCnt;
            frame.cachedGameObject.SetActive(true);
            CardDataLoaderManager.Instance.GetTexture(string.Format("card_frame_{0:D1}_DZ", data.rarity), delegate (Texture tex)
            {
                frame.mainTexture = tex;
                loadCnt--;
            });

            // With no equip data nothing is requested and the coroutine ends at once, with every
            // layer hidden.
            while (IsLoading)
            {
                yield return null;
            }
        }
        yield break;
    }

    public void OnDisable()
    {
        base.StopAllCoroutines();
        // Equip stays transparent when an illustration is shown so the effect can fade it in;
        // otherwise it is fully visible.
        equip.alpha = illust.cachedGameObject.activeSelf ? 0 : 1;
        if (0 != equipDepth)
        {
            equip.depth = equipDepth;
        }
        equip.cachedTransform.localScale = new Vector3(1f, 1f, 1f);
        illust.alpha = 1f;
    }

    public void Effect()
    {
        if (gameObject.activeSelf && data != null)
        {
            OnDisable();
            if (illust.cachedGameObject.activeSelf)
            {
                StartCoroutine("EffectCoroutine");
            }
        }
    }

    IEnumerator EffectCoroutine()
    {
        equip.alpha = 0f;
        // Raised five above its base depth and doubled in size, the equip layer draws over the
        // other layers while it shrinks back.
        equip.depth = equipDepth + 5;
        equip.cachedTransform.localScale = new Vector3(2f, 2f, 2f);
        white_effect.alpha = 0f;
        bool wait = true;
        yield return StartCoroutine(IEnums.WaitFrame(30, () => { }));
        StartCoroutine(IEnums.WaitCoroutine(IEnums.MoveScale(equip.cachedTransform, Vector3.one, 10), () => { wait = false; }));
        // Alpha rises 0.1 per frame, so about ten frames to opaque, while the white effect climbs
        // to roughly 0.2.
        while (equip.alpha < 1f)
        {
            yield return null;
            equip.alpha += 0.1f;
            white_effect.alpha += 0.02f;
        }
        equip.alpha = 1f;
        // Waits for the ten-step scale back to one before restoring the base depth.
        while (wait)
        {
            yield return null;
        }
        equip.depth = equipDepth;
        yield break;
    }
}
