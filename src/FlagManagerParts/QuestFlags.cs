/*
 * Builds per-type quest flag storage on top of FlagListManagerBase. The shared constructor gathers
 * the numeric ids of every quest whose type matches, then calls Init with a type-specific index
 * key and three flag-list keys, one each for Play, Clear and Open. The five sealed subclasses only
 * fix the quest type and its key string.
 */
using System;
using System.Collections.Generic;


namespace FlagManagerParts
{
    public abstract class QuestFlags : FlagListManagerBase
    {
        enum FlagType
        {
            Play,
            Clear,
            Open,
            MAX,
        };
        protected QuestFlags(QuestType type, string typeStr)
        {
            string[] allRowIds = QuestData.getIds();
            List<int> ids = new List<int>();
            foreach (string rowId in allRowIds)
            {
                MasterId quest_id = QuestData.getRowData(rowId).quest_id;
                if (quest_id.type_quest == type)
                {
                    ids.Add(quest_id.id); 
                }
            }
            // The index key is also per type, for example flag_index_quest_limit for
            // LimitQuestFlags.
            string saveKey = string.Format("flag_index_quest_{0}", typeStr);  
            Init(saveKey, ids.ToArray(), createSaveKeys(typeStr));
        }


        static string[] createSaveKeys(string typestr)
        {
            // Key order must match the FlagType order, because Play, Clear and Open read their
            // lists by (int)FlagType; for typeStr "main" the keys become flags_quest_main_play,
            // flags_quest_main_clear and flags_quest_main_open.
            string[] sk = { "flags_quest_{0}_play", "flags_quest_{0}_clear", "flags_quest_{0}_open" };
            for (int i = 0; i < sk.Length; ++i)
            {
                sk[i] = string.Format(sk[i], typestr);
            }
            return sk;
        }

        /// <summary>
        /// プレイしたフラグリスト
        /// </summary>
        public FlagList Play { get { return this[(int)FlagType.Play]; } }
        /// <summary>
        /// クリアしたフラグリスト
        /// </summary>
        public FlagList Clear { get { return this[(int)FlagType.Clear]; } }
        /// <summary>
        /// 解放したフラグリスト
        /// </summary>
        public FlagList Open { get { return this[(int)FlagType.Open]; } }

        /// <summary>
        /// 引数のクエストが開いているかを確認
        /// </summary>
        /// <param name="quest"></param>
        /// <returns></returns>
        public virtual bool IsOpen(QuestData.Row quest)
        {
            // The open flag is looked up by the quest's numeric id, the same kind of id the
            // constructor registered.
            return Open[quest.quest_id.id];
        }
    }

    public sealed class MainQuestFlags : QuestFlags
    {
        public MainQuestFlags()
            : base(QuestType.Main, "main")
        {
        }
    }

    public sealed class LimitQuestFlags : QuestFlags
    {
        public LimitQuestFlags()
            : base(QuestType.Limit, "limit")
        {
        }
    }

    public sealed class RequestQuestFlags : QuestFlags
    {
        public RequestQuestFlags()
            : base(QuestType.Request, "request")
        {
        }
    }
    public sealed class LegendQuestFlags : QuestFlags
    {
        public LegendQuestFlags()
            : base(QuestType.Legend, "legend")
        {
        }
    }
    public sealed class MemoryQuestFlags : QuestFlags
    {
        public MemoryQuestFlags()
            : base(QuestType.Memory, "memory")
        {
        }
    }
}
