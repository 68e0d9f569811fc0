/*
 * One node of a character trie, holding a char, a linearly searched child list, its depth, a
 * parent link and an end-of-word flag. Depth 0 marks the root. Removing or clearing children can
 * turn a node into a word ending, so a node left with no children counts as the end of a word.
 */
using System.Collections.Generic;

namespace FilterTrie
{
    /// <summary>
    /// 단어 트리의 노드
    /// </summary>
    internal class TrieNode
    {
        private int depth;
        private TrieNode parent;
        private bool endOfWord;

        /// <summary>
        /// 노드 문자
        /// </summary>
        internal char Value { get; set; }

        /// <summary>
        /// 자식 노드 목록
        /// </summary>
        internal List<TrieNode> children;

        internal int GetDepth()
        {
            return depth;
        }

        internal void SetDepth(int value)
        {
            depth = value;
        }

        internal TrieNode GetParent()
        {
            return parent;
        }

        internal void SetParent(TrieNode value)
        {
            parent = value;
        }

        internal bool IsEndOfWord()
        {
            return endOfWord;
        }

        internal void SetEndOfWord(bool value)
        {
            endOfWord = value;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TrieNode(char value, int nodeDepth, TrieNode parentNode)
        {
            Value = value;
            children = new List<TrieNode>();
            SetDepth(nodeDepth);
            SetParent(parentNode);
            SetEndOfWord(false);
        }

        /// <summary>
        /// 루트 노드 여부
        /// </summary>
        internal bool IsRoot()
        {
            // The root is recognised only by its depth, so nodes other than the root need a depth
            // above 0.
            return GetDepth() == 0;
        }

        /// <summary>
        /// 문자에 해당하는 자식 노드 검색
        /// </summary>
        internal TrieNode FindChild(char value)
        {
            // Linear scan that returns the first child with the matching char, or null if there is
            // none.
            foreach (TrieNode child in children)
            {
                if (child.Value == value)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// 문자에 해당하는 자식 노드 삭제
        /// </summary>
        internal void RemoveChild(char value)
        {
            TrieNode child = FindChild(value);
            if (child != null)
            {
                children.Remove(child);
            }
            // The flag stays true if it was already set, and otherwise turns true only when no
            // children remain. For example, removing the only child of a non-word node makes that
            // node an end of word.
            SetEndOfWord(IsEndOfWord() || children.Count == 0);
        }

        /// <summary>
        /// 자식 노드 전체 삭제
        /// </summary>
        internal void ClearChildren()
        {
            children.Clear();
            // Clearing always marks the node as an end of word, even if it was not one before.
            SetEndOfWord(true);
        }
    }
}
