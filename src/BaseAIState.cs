
/*
 * Base for AI behaviours: Init binds the controller and resets the path finder, then Update runs
 * each tick. Both are virtual so subclasses can override them. Init must run first because every
 * convenience property dereferences UnitController.
 */
namespace Milelix.Rpg
{
    public class BaseAIState
    {
        protected UnitController UnitController { get; private set; }
        protected UnitState UnitState => UnitController.UnitState;
        protected UnitConfig UnitConfig => UnitState.UnitConfig;

        protected PathFinder PathFinder { get; } = new(1);

        public virtual BaseAIState Init(UnitController unitController)
        {
            PathFinder.Reset();
            
            UnitController = unitController;
            return this;
        }

        public virtual void Update(float deltaTime)
        {
        }
    }
}
