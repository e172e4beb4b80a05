using GTA;
using GTA.Native;
using GTA.Math;
using SelnoBex;

namespace MG_Liquidator
{
    public class PhoneInteraction : Script
    {

        public static void PutAwayPhone(Ped ped)
        {
            // The native below is only called when this check on the ped returns false.
            if (!Function.Call<bool>((Hash)0x997ABD671D25CA0B, ped))
            {
                Function.Call((Hash)0x0725A4CCFDED9A70, ped, true, true, false, false);
            }
        }
        public static void TakeOutPhone(Ped ped)
        {
            // The player's character is left alone unless the DisableCellphone flag is set. Other peds are
            // always processed.
            if (ped == Game.Player.Character && !PlayerState.DisableCellphone) return;
            // The native is only issued when the check on the ped returns false, the same guard as
            // in PutAwayPhone.
            if (!Function.Call<bool>((Hash)0x997ABD671D25CA0B, ped))
            {
                // This call differs from PutAwayPhone only in its second argument, false instead of
                // true.
                Function.Call((Hash)0x0725A4CCFDED9A70, ped, false, true, false, false);
            }
        }
        public static void PlayTalkAnimation(Ped ped)
        {
            if (ped == Game.Player.Character && !PlayerState.DisableCellphone) return;
            // Firing is turned off before the upper-body animation starts. StopTalkAnimation turns it back
            // on.
            Function.Call(Hash.DISABLE_PLAYER_FIRING, ped, true);
            ped.Task.PlayAnimation(PhoneAnimations.Dictionary,
                                   PhoneAnimations.CallInName,
                                   8f, 8f, -1, AnimationFlags.StayInEndFrame | AnimationFlags.UpperBodyOnly | AnimationFlags.AllowRotation, 0f);
        }
        public static void StopTalkAnimation(Ped ped)
        {

            // Firing is turned back on for every ped, including the player, even though PlayTalkAnimation
            // skips the player while DisableCellphone is set.
            Function.Call(Hash.DISABLE_PLAYER_FIRING, ped, false);
            ped.Task.ClearAnimation("random@mugging3", "handsup_standing_base");
        }

        public static Prop AttachPhone(Ped ped)
        {
            // When the player's own character is passed and the DisableCellphone flag is clear, no phone is
            // created and null is returned. Callers must handle that null.
            if (ped == Game.Player.Character && !PlayerState.DisableCellphone) return null;

            // The phone is created four units in front of the ped and then attached to the hand.
            // The spawn point only matters if attaching fails.
            Prop phone = World.CreateProp("prop_npc_phone", ped.Position + ped.ForwardVector * 4f, true, true);

            // CreateProp can return null, or a prop that no longer exists. In that case nothing is
            // attached and the caller still gets the null or stale value back.
            if (phone != null && phone.Exists())
            {
                // Alpha is forced to 255 and false is passed as the last argument, so the prop is
                // drawn fully opaque.
                Function.Call(Hash.SET_ENTITY_ALPHA, phone, 255, false);
                // The phone ignores collision with its holder, so it does not push against the
                // ped's own body. ReleasePhone turns this back on before releasing the phone.
                phone.SetNoCollision(ped, true);
                Vector3 min, max;
                phone.Model.GetDimensions(out min, out max);
                // The X offset is the prop model's full width, taken from its bounds. For example,
                // min.X = -0.04 and max.X = 0.04 give an offset of 0.08 along the hand bone, with
                // 0.02 on Y.
                AttachEntityToBone(phone,
                                   ped,
                                   Compatibility.GetBoneIndex(ped, (int)Bone.IK_R_Hand),
                                   new Vector3(max.X - min.X, 0.02f, 0f),
                                   new Vector3(120f, 120f, 0f));
            }
            return phone;

        }
        private static void AttachEntityToBone(Entity entity, Entity target, int boneIndex, Vector3 offset, Vector3 rotation)
        {
            Function.Call(Hash.ATTACH_ENTITY_TO_ENTITY,
                entity,
                target,
                boneIndex,
                offset.X,
                offset.Y,
                offset.Z,
                rotation.X,
                rotation.Y,
                rotation.Z,
                -1f, false, false, false, 2, true
            );
        }
        public static void ReleasePhone(Ped ped, Prop phone)
        {

            // The phone is detached first so it does not stay on the hand while tasks and
            // animations are being reset.
            if (phone != null)
            {
                phone.Detach();
            }
            // The order is: release the hands-up state, then run PutAwayPhone, then return the phone to
            // the world.
            StopTalkAnimation(ped);
            PutAwayPhone(ped);
            // A null phone is allowed and just skips the prop cleanup, so this is safe to call
            // when AttachPhone returned null.
            if (phone != null)
            {
                phone.SetNoCollision(ped, false);
                // The prop is not deleted here. It is only released to the game, which removes it
                // later.
                phone.MarkAsNoLongerNeeded();
            }
        }
        public static bool IsInVehicle(Ped ped)
        {
            // The check is true whenever the ped has a current vehicle, whatever seat the ped is
            // in.
            return ped.CurrentVehicle != null;
        }
        public static void SetCombatAttribute(Ped ped, CombatAttributes attribute, bool enabled)
        {
            Function.Call(Hash.SET_PED_COMBAT_ATTRIBUTES, ped, (int)attribute, enabled);
        }
        public static void SetCombatMovement(Ped ped, int movement)
        {
            Function.Call(Hash.SET_PED_COMBAT_MOVEMENT, ped, movement);
        }
        public static void SetFiringPattern(Ped ped, FiringPattern pattern)
        {
            // The pattern is set through the property, so the native combat calls above are not
            // used for it.
            ped.FiringPattern = pattern;
        }
        public static void StopPhoneInteraction(Ped ped)
        {
            // The DisableCellphone flag is cleared before the null check, so it is reset even when the ped
            // is null or gone.
            PlayerState.DisableCellphone = false;
            if (ped == null || !ped.Exists()) return;
            // Both the primary and the secondary task queues are cleared, so the phone animation
            // stops whichever queue it is running in.
            Function.Call(Hash.CLEAR_PED_TASKS, ped);
            Function.Call(Hash.CLEAR_PED_SECONDARY_TASK, ped);
            ped.Task.ClearAnimation("cellphone@", "cellphone_text_in");
            // Every prop in the world is scanned, so the cost grows with the number of props. Only
            // phone models attached to this ped are deleted.
            foreach (Prop prop in World.GetAllProps())
            {
                // Both phone models are matched here, including "prop_npc_phone", which AttachPhone
                // creates.
                if (prop.Model == new Model("prop_npc_phone") || prop.Model == new Model("prop_amb_phone_01"))
                {
                    if (prop.IsAttachedTo(ped))
                    {
                        prop.Delete();
                    }
                }
            }
        }
    }
}
