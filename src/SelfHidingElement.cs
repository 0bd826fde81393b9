/*
 * Hides its game object on Awake, then shows it for a given time; each Show cancels pending hides,
 * so repeated calls restart the countdown.
 */
using UnityEngine;

namespace ZenroLio{
    public class SelfHidingElement : MonoBehaviour{
        
        private void Awake()
        {
            Hide();
        }
        public void Show( float time )
        {
            CancelInvoke();
            gameObject.SetActive( true );
            Invoke( "Hide", time );
        }
        private void Hide()
        {
            gameObject.SetActive( false );
        }

    }

} // namespace ZenroLio
