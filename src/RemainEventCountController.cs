/*
 * Shows an event counter on two NGUI labels and keeps the raw remaining and total counts for
 * reading back.
 */
using UnityEngine;

// イベントカウント
public class RemainEventCountController : MonoBehaviour{
    // ================
    // serialize field

    // 残りのカウント
    public UILabel label_remain = null;

    // 合計カウント
    public UILabel label_total = null;

    // ================
    // private field
   
    private int remain_count = 0;
    private int total_count = 0;

    // ================
    // public method

    // 残りのカウント
    public int RemainCount {
        get {
            return remain_count; 
        }
    }

    // 合計
    public int TotalCount {
        get {
            return total_count;
        }
    }

    // カウント設定
    public void SetCount(int _remain, int _total) {
        gameObject.SetActive(true);

        remain_count = _remain;
        total_count = _total;

        if(null != label_remain) {
            // The label shows the done count, total minus remain: remain 3 of 10 displays "7",
            // while RemainCount still returns 3.
            label_remain.text = (_total - _remain).ToString();
        }
        if(null != label_total) {
            label_total.text = total_count.ToString();
        }
    }
}
