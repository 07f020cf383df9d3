/*
 * Runs a hostage scene as a two-state machine kept in static fields. Start spawns an armed
 * criminal with a hostage in front of him, sets the status to 1 and raises the shared in-progress
 * flag. While the status is 1, OnTick re-pins the hostage in front of the criminal every tick. If
 * the player comes within 5 units, the criminal shoots the hostage and turns to fight; if he is
 * unarmed or dead, he flees and the hostage thanks the player. Both outcomes call Cleanup, which
 * sets the status back to 0 and clears the flag.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;

namespace Spiderman
{
    public class RE_Hostage : Script
    {
        private static Ped criminal, hostage;
        /// <summary>
        /// 0 means idle and 1 means active; it is static so the static Start and the per-tick
        /// instance handler share it.
        /// </summary>
        private static int currentScriptStatus = 0;

        public RE_Hostage()
        {
            Tick += OnTick;
        }

        private void OnTick(object sender, EventArgs e)
        {
            switch (currentScriptStatus)
            {
                case 0:
                    break;
                case 1:

                    Utils.FacePosition(criminal, Game.Player.Character.Position);

                    // Placed 0.35 units along the criminal's forward vector and 1 unit below his
                    // position, and reset every tick so the hostage moves with him.
                    hostage.Position = new Vector3(criminal.Position.X, criminal.Position.Y, criminal.Position.Z - 1f) + criminal.ForwardVector * 0.35f;
                    hostage.Heading = criminal.Heading;

                    if (Game.Player.Character.Position.DistanceTo(criminal.Position) <= 5f)
                    {
                        hostage.SetNoCollision(criminal, false);
                        hostage.CanRagdoll = true;
                        hostage.Health = 1;

                        Utils.ShootAtCoord(criminal, hostage.GetBoneCoord(Bone.SKEL_Head));
                        criminal.Task.ClearAll();
                        criminal.Task.FightAgainst(Game.Player.Character);
                        Cleanup();
                    }
                    else if (criminal.Weapons.Current.Hash == WeaponHash.Unarmed || criminal.IsDead)
                    {
                        criminal.Task.ReactAndFlee(Game.Player.Character);
                        Utils.PlayAmbientSpeech(hostage, "GENERIC_THANKS", true);
                        Cleanup();
                    }
                    break;
            }
        }

        public static void Start()
        {
            // Spawn Code
            if (currentScriptStatus > 0) return;

            // The spawn point is the next sidewalk position near a point within 15 units of the
            // player.
            criminal = World.CreatePed(unchecked((PedHash)1822283721), World.GetNextPositionOnSidewalk(Game.Player.Character.Position.Around(15f)));
            criminal.AddBlip();
            criminal.CurrentBlip.Scale = 0.7f;
            criminal.Weapons.Give(WeaponHash.Pistol, 100, true, true);
            criminal.BlockPermanentEvents = true;
            Utils.TaskPlayAnim(criminal, "misssagrab_inoffice", "hostage_loop", 9, -1);

            hostage = World.CreatePed(unchecked((PedHash)(-1697435671)), criminal.Position + criminal.ForwardVector * 0.35f);
            // Collision between the two peds is turned off so the hostage can overlap the criminal
            // while pinned; the shooting branch turns it back on.
            hostage.SetNoCollision(criminal, true);
            hostage.AddBlip();
            hostage.CurrentBlip.Scale = 0.7f;
            hostage.CurrentBlip.IsFriendly = true;
            hostage.BlockPermanentEvents = true;
            Utils.TaskPlayAnim(hostage, "misssagrab_inoffice", "hostage_loop_mrk", 9, -1);
            Utils.PlayAmbientSpeech(hostage, "GUN_BEG", true);

            // Start Script
            RandomEventController.isEventInProgress = true;
            currentScriptStatus = 1;
        }

        private void Cleanup(bool immediately = false)
        {
            // Guards against running twice, because the peds would already be released.
            if (currentScriptStatus <= 0) return;

            // With immediately set, both peds are deleted at once; otherwise their blips are
            // removed and they are handed back to the game.
            if (immediately)
            {
                criminal.Delete();
                hostage.Delete();
            }
            else
            {
                criminal.CurrentBlip.Remove();
                hostage.CurrentBlip.Remove();
                criminal.MarkAsNoLongerNeeded();
                hostage.MarkAsNoLongerNeeded();
            }

            currentScriptStatus = 0;
            RandomEventController.isEventInProgress = false;
        }
    }

}
