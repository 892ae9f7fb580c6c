/*
 * Stores two inspector text areas, EN and SE, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Elnetec.Book
{
    public class ChangeTextLanguage : MonoBehaviour
    {

        [TextArea]
        public string EN;
        [TextArea]
        public string SE;
    }
}
