/*
 * Fills the object's text component once at Start with the string TextData returns for
 * _VariableName; later changes to that data are not picked up by this component.
 */
using UnityEngine;
using UnityGame.Core;
using UnityGame.Utility;

namespace UnityGame.App.Presenter
{
    public class TextSetter : MonoBehaviour
    {
        //==================================================
        //
        //  SerializeField
        //
        //==================================================

        [SerializeField]
        private string _VariableName = "";

        //==================================================
        //
        //  Function
        //
        //==================================================

        private void Start()
        {
            gameObject.GetText().text = TextData.Get(_VariableName);
        }
    }
}
