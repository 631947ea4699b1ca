/*
 * Sets up an enemy on a dungeon tile and provides checks for deciding whether it is dead and
 * whether a damage shake step applies. The tile-based Initialize fills in the dungeon links, model
 * and position. The parent-based Initialize then computes the tiles within attack range, loads the
 * sprite and hands the actor to FSMManager in EnemyInit. State changes reach FSMManager as the
 * enum member's name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Client.Game.Controller.Actors
{
    using Actor;
    using Framework.Core;
    using Dungeon;
    using Route;
    using State;
    using Model;
    using Framework.Colliders;
    using MathUtil;

    public class EnemyActor : BaseObjectActor
    {
        public CharaActor targetActor;

        public List<Tile> attackAreaList;

        public void Initialize(DungeonController dungeonController, CharaActorModel model, Tile tile)
        {
            // These fields must be set before Initialize(parent) below, which reads
            // routeController, currentTile and model.
            this.dungeonController = dungeonController;
            routeController = dungeonController.routeController;
            this.model = model;
            this.model.FullRecovery();
            currentTile = tile;
            SetDataPosition(tile.position);
            var pos = QuarterView.Instance.DataToQuarterPosition(currentDataPosition, 0);
            SetPosition(pos);

            Initialize(dungeonController.mapContainer.charaLayer);
        }

        public override void Initialize(Transform parent)
        {
            base.Initialize(parent);

            attackAreaList = new List<Tile>();
            // The attack area is computed once here, from the spawn tile and the model's
            // attackLength.
            routeController.GetNearTilesSquare(currentTile, model.paramModel.attackLength, ref attackAreaList);
            charaView.Initialize("Sprites/Enemys/" + model.charaModel.spriteName, 1);
            charaView.SetSprite(model.charaModel.spriteName);
            ChangeState(State.EnemyInit);
        }

        public enum State
        {
            EnemyInit,
            EnemyIdle,
            EnemyAttack,
            EnemyDamage,
            EnemyDead,
        }

        public enum AnimationKey
        {
            Attack,
            Die,
        }

        public void ChangeState(State state)
        {
            SceneSingleton<FSMManager>.Instance.ChangeState(this, state.ToString());
        }

        void OnCollision(List<CollisionResult> resultList)
        {

        }

        /// <summary>
        /// The default is a no-op delegate, so callers can invoke it without a null check.
        /// </summary>
        public System.Action<EnemyActor> onTouched = _ => {};

        public bool DeadCheck()
        {
            // HP of zero or below counts as dead and switches the enemy to EnemyDead.
            if (model.GetHp() > 0)
            {
                return false;
            }
            ChangeState(State.EnemyDead);
            return true;
        }

        public bool DamageCheck()
        {
            if (damageRambleCount <= 0)
            {
                return false;
            }
            // Once a step applies, damaged is set at the end, and further calls return false until
            // it is cleared outside this method.
            if (damaged)
            {
                return false;
            }
            // Trace from a count of 3: index 3 gives white and leaves 2; index 2 gives red and
            // leaves 1; index 1 gives white and leaves 0, so the offset resets and the colour
            // returns to white.
            int index = damageRambleCount % 4;
            offsetDamagePosition = damagePosition[index];
            damageRambleCount--;

            Color nextColor = (index % 2) == 0 ? Color.red : Color.white;
            charaView.SetColor(nextColor);

            if (damageRambleCount <= 0)
            {
                offsetDamagePosition = Vector3.zero;
                charaView.SetColor(Color.white);
            }
            // The drawn position combines the data position with both the attack and damage
            // offsets.
            var pos = QuarterView.Instance.DataToQuarterPosition(currentDataPosition + offsetAttackPosition + offsetDamagePosition, 0);

            SetPosition(pos);
            damaged = true;
            return true;
        }

        public bool AttackCheck()
        {
            return true;
        }

    }


}
