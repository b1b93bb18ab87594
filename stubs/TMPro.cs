// Stand-in for TextMeshPro (TMPro).
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour { public string text = ""; }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : MonoBehaviour { public string text = ""; }

    /// <summary>
    /// Setting value here fires no onValueChanged, unlike TMPro.
    /// </summary>
    public class TMP_Dropdown : MonoBehaviour
    {
        // -1 while the placeholder shows.
        public int value;
        public List<OptionData> options = new();

        public class OptionData { public string text; }

        public void ClearOptions() => options.Clear();
        public void AddOptions(List<string> optionList) => optionList.ForEach(o => options.Add(new OptionData { text = o }));
    }
}
