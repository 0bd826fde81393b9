/*
 * Fades a busy overlay with a spinning indicator in and out in response to "Processing" or "All"
 * navigation events. Both show variants fade in and start the spinner, and both hide variants stop
 * it and fade out.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Dorromex.ExtensionMethods;
using Dorromex.Messaging;
using Dorromex.Controllers;
using Dorromex.Transform;

namespace ZenroLio{
    public class ProcessingOverlayUI : Menu {

        public Spin loadingSpinner;

        public override void Awake(){
            base.Awake();
            
            // A spinner set in the inspector keeps its current state. Otherwise the first Spin
            // among the children is used and starts inactive, and the show path expects one to
            // exist.
            if(loadingSpinner == null){
                loadingSpinner = GetComponentInChildren<Spin>();
                loadingSpinner.active = false;
            }

            EventManager.StartListening<NavMethod>("Processing", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);

            screenName = null;
        }

        public void OnNavigation(NavMethod method){
            switch(method){
                case NavMethod.ShowOnBack:
                case NavMethod.Show:
                    FadeIn();
                    loadingSpinner.active = true;
                    AddListeners();
                    break;
                case NavMethod.HideOnBack:
                case NavMethod.Hide:
                    if(loadingSpinner != null){
                        loadingSpinner.active = false;
                    }
                    FadeOut();
                    RemoveListeners();
                    break;
            }
        }

            public void AddListeners(){}   
            
            public void RemoveListeners(){}
        
    }
}
