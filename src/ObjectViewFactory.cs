/*
 * Instantiates the view prefab from the state's config at the state's pose under the world root,
 * then initialises it with that state.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class ObjectViewFactory
    {
        public ObjectView Create(VisibleObjectState visibleObjectState)
        {
            var view = Object.Instantiate(visibleObjectState.VisibleObjectConfig.View,
                visibleObjectState.Position, visibleObjectState.Rotation, Logic.WorldRoot);
            view.Init(visibleObjectState);
            return view;
        }
    }
}
