using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvnoVia
{
    /// <summary>
    /// The scene's missions; their progress is kept in the story DAO under each mission's name.
    /// </summary>
    public class MissionManager : Singleton<MissionManager>
    {
        [Serializable]
        public class Mission
        {
            public string Name;
            /// <summary>
            /// Progress stores objectives by their index here, so the order must stay fixed.
            /// </summary>
            public List<MissionObjective> Objectives = new List<MissionObjective>();
        }

        [SerializeField]
        public List<Mission> _Missions = new List<Mission>();

        /// <summary>
        /// The objectives of the active missions not reached yet, with their mission's name.
        /// </summary>
        public IEnumerable<(string Mission, MissionObjective Objective)> OpenObjectives
        {
            get
            {
                return from mission in _Missions
                       where IsActive(mission)
                       from index in Enumerable.Range(0, mission.Objectives.Count)
                       where !StoryManager.DAO.Missions[mission.Name].CompletedObjectives.Contains(index)
                       select (mission.Name, mission.Objectives[index]);
            }
        }

        /// <summary>
        /// A mission already started or completed keeps its phase.
        /// </summary>
        public void ActivateMission(string name)
        {
            PlayerSessionDAO.MissionDAO mission = StoryManager.DAO.GetOrCreateMissionDAO(name);
            if (mission.Phase == MissionPhase.NotStarted)
            {
                mission.Phase = MissionPhase.First;
            }
        }

        public void CompleteMission(string name)
        {
            StoryManager.DAO.GetOrCreateMissionDAO(name).Phase = MissionPhase.Completed;
        }

        public bool AllMissionsComplete()
        {
            return _Missions.All(mission => Phase(mission) == MissionPhase.Completed);
        }

        /// <summary>
        /// A mission without objectives is left to CompleteMission.
        /// </summary>
        public void CompleteObjectives(Interaction interaction)
        {
            foreach (Mission mission in _Missions.Where(IsActive))
            {
                PlayerSessionDAO.MissionDAO progress = StoryManager.DAO.Missions[mission.Name];
                for (int index = 0; index < mission.Objectives.Count; ++index)
                {
                    if (mission.Objectives[index].Target == interaction)
                    {
                        progress.CompletedObjectives.Add(index);
                    }
                }

                if (mission.Objectives.Count > 0 && progress.CompletedObjectives.Count >= mission.Objectives.Count)
                {
                    CompleteMission(mission.Name);
                }
            }
        }

        private static bool IsActive(Mission mission)
        {
            return Phase(mission) >= MissionPhase.First;
        }

        /// <summary>
        /// Reads without creating a record, so unstarted missions stay out of the save.
        /// </summary>
        private static MissionPhase Phase(Mission mission)
        {
            PlayerSessionDAO.MissionDAO progress;
            return StoryManager.DAO.Missions.TryGetValue(mission.Name, out progress) ? progress.Phase : MissionPhase.NotStarted;
        }
    }
}
