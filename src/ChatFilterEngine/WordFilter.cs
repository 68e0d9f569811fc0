/*
 * Masks registered words in chat text using a case-insensitive prefix tree of TrieNode objects
 * rooted at Root. Words are uppercased before AddWord, RemoveWord and ContainsWord walk or edit
 * the tree, and FindNode supplies the deepest node reachable from a string's start. MaskWords
 * checks the leading characters of each space-separated token. FilterText removes the spaces,
 * scans the whole text for matches and then puts the spaces back. The root's end-of-word flag
 * doubles as an emptiness marker: it is true until a word is added, IsEmpty reads it, and
 * ClearWords sets it back.
 */
using System.Text;
using FilterTrie;

namespace ChatFilterEngine
{
    /// <summary>
    /// 단어 트리 기반 필터
    /// </summary>
    internal class WordFilter
    {
        /// <summary>
        /// Depth-0 node where every search and insert starts; its end-of-word flag marks an empty
        /// filter rather than a stored word.
        /// </summary>
        private TrieNode Root { get; set; }

        /// <summary>
        /// Repeated once per matched character when masking; it is '*' unless SetReplacementChar
        /// changes it.
        /// </summary>
        private char replacementChar;

        /// <summary>
        /// Constructor
        /// </summary>
        internal WordFilter()
        {
            replacementChar = '*';
            TrieNode root = new TrieNode(' ', 0, null);
            root.SetEndOfWord(true);
            Root = root;
        }

        /// <summary>
        /// 대체할 문자 설정
        /// </summary>
        internal void SetReplacementChar(char replacement)
        {
            replacementChar = replacement;
        }

        /// <summary>
        /// 단어와 가장 길게 일치하는 노드 검색
        /// </summary>
        internal TrieNode FindNode(string word)
        {
            TrieNode node = Root;
            TrieNode child;
            // Stops at the first character with no child, so the result is the longest matching
            // prefix; an empty or wholly unmatched string yields Root at depth 0.
            for (int i = 0; i < word.Length; i++)
            {
                child = node.FindChild(word[i]);
                if (child == null)
                {
                    break;
                }
                node = child;
            }
            return node;
        }

        /// <summary>
        /// 단어 등록
        /// </summary>
        internal void AddWord(string word)
        {
            string upper = word.ToUpper();
            TrieNode node = FindNode(upper);
            // A longest match at the root means a new branch will hang off it, so the root stops
            // signalling an empty filter.
            if (node.IsRoot())
            {
                node.SetEndOfWord(false);
            }

            TrieNode child;
            // Only characters past the existing prefix get new nodes; re-adding a stored word
            // creates none.
            for (int i = node.GetDepth(); i < word.Length; i++)
            {
                child = new TrieNode(upper[i], node.GetDepth() + 1, node);
                node.children.Add(child);
                node = child;
            }

            if (!node.IsEndOfWord())
            {
                node.SetEndOfWord(true);
            }
        }

        /// <summary>
        /// 단어 삭제
        /// </summary>
        internal bool RemoveWord(string word)
        {
            string upper = word.ToUpper();
            TrieNode node = FindNode(upper);
            // Requiring depth equal to length rejects strings that exist only as a prefix of a
            // longer word.
            if (node.GetDepth() == word.Length && node.IsEndOfWord())
            {
                TrieNode current = node;
                TrieNode parent = node.GetParent();
                // A node with children still leads to longer words, so only its flag is cleared
                // and the loop below does not run.
                if (current.children.Count > 0)
                {
                    current.SetEndOfWord(false);
                }
                // Prunes childless nodes upward, stopping at the root or after removing the child
                // of a node that ends another word; e.g. with BAD and BADLY stored, removing BADLY
                // deletes Y and L, then stops at D.
                while (!current.IsRoot() && current.children.Count == 0)
                {
                    bool parentIsWord = !parent.IsRoot() && parent.IsEndOfWord();
                    parent.RemoveChild(upper[parent.GetDepth()]);
                    if (parentIsWord)
                    {
                        break;
                    }
                    current = parent;
                    parent = parent.GetParent();
                }
                return true;
            }
            else return false;
        }

        /// <summary>
        /// 공백으로 나눈 각 단어의 앞부분이 등록된 단어와 일치하면 대체 문자로 가림
        /// </summary>
        internal string MaskWords(string text)
        {
            string[] words = string.Copy(text).Split(new char[] { ' ' });
            string[] upperWords = string.Copy(text.ToUpper()).Split(new char[] { ' ' });
            string mask;
            for (int i = 0; i < words.Length; i++)
            {
                TrieNode node = FindNode(upperWords[i]);
                // Masks only when the walk ends exactly on a word end; e.g. with BAD stored,
                // "badly" walks B-A-D and becomes "***ly", but with only BADGE stored the walk
                // stops at D and the token is left unchanged.
                if (!node.IsRoot() && node.IsEndOfWord())
                {
                    mask = new string(replacementChar, node.GetDepth());
                    words[i] = mask + words[i].Substring(node.GetDepth());
                }
            }
            return string.Join(" ", words);
        }

        /// <summary>
        /// 공백을 무시하고 등록된 단어를 대체 문자로 가림
        /// </summary>
        internal string FilterText(string text)
        {
            string[] words = string.Copy(text).Split(new char[] { ' ' });
            // Matching ignores spaces, so "b ad" matches BAD; masks keep one character per matched
            // character so the word lengths used for reinserting spaces still line up.
            string joined = string.Join("", words);
            string upper = joined.ToUpper();
            StringBuilder result = new StringBuilder();
            StringBuilder pending = new StringBuilder();
            string mask;
            TrieNode node = Root;
            TrieNode child;
            int offset;

            for (int i = 0; i < upper.Length; i++)
            {
                child = node.FindChild(upper[i]);
                if (child == null)
                {
                    // On a mismatch, back up to the nearest word-end ancestor, handing its
                    // unmatched characters back to the input by rewinding i.
                    while (node.GetDepth() > 1 && !node.IsEndOfWord())
                    {
                        node = node.GetParent();
                        pending.Length--;
                        i--;
                    }
                    if (!node.IsRoot() && node.IsEndOfWord())
                    {
                        mask = new string(replacementChar, node.GetDepth());
                        result.Append(mask);
                        // Rewinding makes the mismatching character get retried from the root.
                        i--;
                    }
                    else
                    {
                        // A depth-1 non-word emits its single character and retries the current
                        // one; at the root, the current character is emitted as is.
                        if (node.GetDepth() > 0)
                        {
                            i--;
                        }
                        else
                        {
                            pending.Append(joined[i]);
                        }
                        result.Append(pending.ToString());
                    }
                    pending.Clear();
                    node = Root;
                }
                else
                {
                    node = child;
                    pending.Append(joined[i]);
                    // The last character has no successor to trigger a mismatch, so backtracking
                    // happens here instead; any rewound characters are then rescanned from the
                    // root.
                    if (!(i < upper.Length - 1))
                    {
                        while (node.GetDepth() > 1 && !node.IsEndOfWord())
                        {
                            node = node.GetParent();
                            pending.Length--;
                            i--;
                        }
                        if (!node.IsRoot() && node.IsEndOfWord())
                        {
                            mask = new string(replacementChar, node.GetDepth());
                            result.Append(mask);
                            pending.Clear();
                        }
                        else
                        {
                            result.Append(pending.ToString());
                            pending.Clear();
                        }
                        node = Root;
                    }
                }
            }

            // Puts one space back after each token's length; e.g. with BAD stored, "a bad b"
            // filters to "a***b" and then becomes "a *** b".
            offset = 0;
            for (int w = 0; w < words.Length - 1; w++)
            {
                offset += words[w].Length;
                result.Insert(offset, " ");
                offset++;
            }
            return result.ToString();
        }

        /// <summary>
        /// 단어 등록 여부
        /// </summary>
        internal bool ContainsWord(string word)
        {
            TrieNode node = FindNode(word.ToUpper());
            // Like RemoveWord, the match must cover the whole word, not just a prefix of a stored
            // one.
            if (!node.IsRoot() && node.IsEndOfWord() && node.GetDepth() == word.Length)
            {
                return true;
            }
            else return false;
        }

        /// <summary>
        /// 등록된 단어 전체 삭제
        /// </summary>
        internal void ClearWords()
        {
            Root.ClearChildren();
            Root.SetEndOfWord(true);
        }

        /// <summary>
        /// 등록된 단어가 없는지 여부
        /// </summary>
        internal bool IsEmpty()
        {
            return Root.IsEndOfWord();
        }
    }
}
