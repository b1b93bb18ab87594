/*
 * Shows both dropdowns' selected indices in the text field when the button handler runs; a
 * placeholder dropdown value of -1 counts as no selection and shows an error.
 */
using TMPro;
using UnityEngine;

public class DropdownSample : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;


    [SerializeField]
    private TMP_Dropdown dropdownWithoutPlaceholder;

    [SerializeField]
    private TMP_Dropdown dropdownWithPlaceholder;

    public void OnButtonClick()
    {
        text.text = dropdownWithPlaceholder.value > -1 ?
            "Selected values:\n" +
            dropdownWithoutPlaceholder.value + " - " +
            dropdownWithPlaceholder.value : "Error: Please make a selection";
    }
}
