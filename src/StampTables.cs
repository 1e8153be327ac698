using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// パートタイム : キーアイテムのスタンプ台 4 つ (index = key 0..3). PutStamp slides a table in,
/// stamps, slides it out, all in seq; at MAX_STAMP the table is reset (the key is got).
/// </summary>
public class StampTables : MonoBehaviour
{
    const int MAX_STAMP = 5;

    public CanvasGroup stampGroup;
    [System.NonSerialized]
    public Sequence seq;

    [SerializeField]
    private StampTable[] _tables;
    // Opens and closes all tables.
    [SerializeField]
    private Button _btnOpen;

    private bool _isOpen;

    void Awake()
    {
        if (_tables == null || _tables.Length == 0)
        {
            _tables = GetComponentsInChildren<StampTable>(true);
        }
        _btnOpen.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySE("sounds/ses/button00");
            _isOpen = !_isOpen;
            foreach (StampTable table in _tables)
            {
                if (_isOpen) table.Show(); else table.Hide();
            }
        });
    }

    public StampTable GetStampTable(int i)
    {
        return _tables[i];
    }

    public void InitStamp(int keyIndex, int count)
    {
        GetStampTable(keyIndex).Init(count);
    }

    public void SetStampValue(int keyIndex, int count)
    {
        GetStampTable(keyIndex).SetStamp(count);
    }

    /// <summary>
    /// currentCount is the count before the add.
    /// </summary>
    public void PutStamp(int keyIndex, int currentCount, int add)
    {
        AppendStamps(NewSequence(), keyIndex, currentCount, add);
    }

    public void PutStamps(int keyA, int keyB, int countA, int countB, int add)
    {
        Sequence s = NewSequence();
        AppendStamps(s, keyA, countA, add);
        AppendStamps(s, keyB, countB, add);
    }

    public Tween OpenBtnTween(bool open)
    {
        return _btnOpen.transform.DOScale(open ? 1f : 0f, 0.2f);
    }

    public void SetBlocksRaycasts(bool blocks)
    {
        stampGroup.blocksRaycasts = blocks;
    }

    Sequence NewSequence()
    {
        // A running sequence is finished at once so the tables do not fight over positions.
        if (seq != null && seq.IsPlaying())
        {
            seq.Complete();
        }
        seq = DOTween.Sequence();
        return seq;
    }

    void AppendStamps(Sequence s, int keyIndex, int currentCount, int add)
    {
        StampTable table = GetStampTable(keyIndex);
        s.Append(table.Show());
        for (int i = currentCount; i < currentCount + add && i < MAX_STAMP; i++)
        {
            s.Append(table.GetStampTween(i));
        }
        s.Append(table.Hide());
        if (currentCount + add >= MAX_STAMP)
        {
            s.AppendCallback(() => table.ResetStamp());
        }
    }
}
