/*
 * Holds a list of stage records and returns the one for the floor in currentFloor. Initialize
 * resets the floor to 0 and builds the list with a single record, so it must run before any
 * lookup.
 */
using Client.Game.Model;
using System.Collections.Generic;
using Client.Framework.Core;
using UnityEngine;

namespace Client.Game.Controller.Dungeon
{
    public class StageInfoManager : SceneSingleton<StageInfoManager>
    {
        public int currentFloor = 0;

        List<StageInfoModel> master;

        public override void Initialize()
        {
            base.Initialize();

            currentFloor = 0;

            StageInfoModel stageInfoModel = new StageInfoModel();
            stageInfoModel.enemyIds = "1001,1002,1003";
            stageInfoModel.bossId = 0;
            stageInfoModel.level = 1;
            stageInfoModel.fieldTileName = string.Empty;
            master = new List<StageInfoModel>();
            master.Add(stageInfoModel);

        }

        public StageInfoModel GetCurrentInfomation()
        {
            return GetInfomation(currentFloor);
        }

        public StageInfoModel GetInfomation(int floor)
        {
            // Indexes the list directly, so with one record any floor other than 0 throws
            // ArgumentOutOfRangeException.
            return master[floor];
        }

    }
}
