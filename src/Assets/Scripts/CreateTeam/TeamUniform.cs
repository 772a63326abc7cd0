/*
 * Dresses a Spine player skeleton in a team's kit at runtime and caches the result per team and
 * variant. Each public Change method fetches the team's sprites from ServiceSprites by the name
 * team_part and passes them with a variant label to UpdateRuntimeSkin. That method either reuses
 * the cached skin for team plus label or builds one by cloning the template skin's attachments
 * onto the given sprites, repacks them, stores the result and assigns it. The cache is static, so
 * a built skin lives until ClearAllSkins, and CheckIfPooled reports whether a key has been built.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;
using Spine;


public class TeamUniform
{
    #region  team skins runtime cached
    /// <summary>
    /// Key is the team string and variant label joined without a separator, e.g. team "red" with
    /// "KeeperTop" gives "redKeeperTop"; values are the skins assigned to skeletons.
    /// </summary>
    private static Dictionary<string, Skin> teamSkins = new Dictionary<string, Skin>();

    /// <summary>
    /// Emptying the cache forces every later Change call to rebuild its skin from sprites.
    /// </summary>
    public static void ClearAllSkins()
    {
        teamSkins.Clear();
        teamSkins = new Dictionary<string, Skin>();
    }


    /// <summary>
    /// skinName must be the same label the Change methods pass ("Player", "KeeperBottom" or
    /// "KeeperTop"), or the key will never match.
    /// </summary>
    public static bool CheckIfPooled(string team, string skinName)
    {
        return teamSkins.ContainsKey(team + skinName);
    }

    #endregion

    /// <summary>
    /// Field player kit, using the shared team_part sprite names. The sprite lookups run even when
    /// the skin is already cached, because the cache is only checked inside UpdateRuntimeSkin.
    /// </summary>
    public static void ChangePlayerSkin(string team, SkeletonAnimation skeletonAnimation)
    {
        Sprite arm = ServiceSprites.Instance.GetTeamSkinByName(team + "_arm");
        Sprite eye = ServiceSprites.Instance.GetTeamSkinByName(team + "_eye");
        Sprite head = ServiceSprites.Instance.GetTeamSkinByName(team + "_head");
        Sprite kickLf = ServiceSprites.Instance.GetTeamSkinByName(team + "_kickLf");
        Sprite kickRt = ServiceSprites.Instance.GetTeamSkinByName(team + "_kickRt");
        Sprite legs = ServiceSprites.Instance.GetTeamSkinByName(team + "_legs");
        Sprite mouth = ServiceSprites.Instance.GetTeamSkinByName(team + "_mouth");
        Sprite stepLf = ServiceSprites.Instance.GetTeamSkinByName(team + "_stepLf");
        Sprite stepRt = ServiceSprites.Instance.GetTeamSkinByName(team + "_stepRt");
        Sprite torso = ServiceSprites.Instance.GetTeamSkinByName(team + "_torso");
        Sprite tail = ServiceSprites.Instance.GetTeamSkinByName(team + "_tail");

        UpdateRuntimeSkin(team, "Player", skeletonAnimation, arm, eye, head, kickLf, kickRt, legs, mouth, stepLf, stepRt, torso, tail);
    }

    /// <summary>
    /// Same as ChangePlayerSkin except arm and torso come from the keeperArmBot and keeperTorsoBot
    /// sprites, cached under its own label so it never replaces the field kit entry.
    /// </summary>
    public static void ChangePlayerSkinKeeperBottom(string team, SkeletonAnimation skeletonAnimation)
    {
        Sprite arm = ServiceSprites.Instance.GetTeamSkinByName(team + "_keeperArmBot");
        Sprite eye = ServiceSprites.Instance.GetTeamSkinByName(team + "_eye");
        Sprite head = ServiceSprites.Instance.GetTeamSkinByName(team + "_head");
        Sprite kickLf = ServiceSprites.Instance.GetTeamSkinByName(team + "_kickLf");
        Sprite kickRt = ServiceSprites.Instance.GetTeamSkinByName(team + "_kickRt");
        Sprite legs = ServiceSprites.Instance.GetTeamSkinByName(team + "_legs");
        Sprite mouth = ServiceSprites.Instance.GetTeamSkinByName(team + "_mouth");
        Sprite stepLf = ServiceSprites.Instance.GetTeamSkinByName(team + "_stepLf");
        Sprite stepRt = ServiceSprites.Instance.GetTeamSkinByName(team + "_stepRt");
        Sprite torso = ServiceSprites.Instance.GetTeamSkinByName(team + "_keeperTorsoBot");
        Sprite tail = ServiceSprites.Instance.GetTeamSkinByName(team + "_tail");

        UpdateRuntimeSkin(team, "KeeperBottom", skeletonAnimation, arm, eye, head, kickLf, kickRt, legs, mouth, stepLf, stepRt, torso, tail);
    }

    /// <summary>
    /// Top keeper variant: arm and torso come from keeperArmTop and keeperTorsoTop, cached under
    /// "KeeperTop".
    /// </summary>
    public static void ChangePlayerSkinKeeperTop(string team, SkeletonAnimation skeletonAnimation)
    {
        Sprite arm = ServiceSprites.Instance.GetTeamSkinByName(team + "_keeperArmTop");
        Sprite eye = ServiceSprites.Instance.GetTeamSkinByName(team + "_eye");
        Sprite head = ServiceSprites.Instance.GetTeamSkinByName(team + "_head");
        Sprite kickLf = ServiceSprites.Instance.GetTeamSkinByName(team + "_kickLf");
        Sprite kickRt = ServiceSprites.Instance.GetTeamSkinByName(team + "_kickRt");
        Sprite legs = ServiceSprites.Instance.GetTeamSkinByName(team + "_legs");
        Sprite mouth = ServiceSprites.Instance.GetTeamSkinByName(team + "_mouth");
        Sprite stepLf = ServiceSprites.Instance.GetTeamSkinByName(team + "_stepLf");
        Sprite stepRt = ServiceSprites.Instance.GetTeamSkinByName(team + "_stepRt");
        Sprite torso = ServiceSprites.Instance.GetTeamSkinByName(team + "_keeperTorsoTop");
        Sprite tail = ServiceSprites.Instance.GetTeamSkinByName(team + "_tail");

        UpdateRuntimeSkin(team, "KeeperTop", skeletonAnimation, arm, eye, head, kickLf, kickRt, legs, mouth, stepLf, stepRt, torso, tail);
    }

    /// <summary>
    /// A null sprite means that slot gets no attachment in the new skin. Every non-null sprite
    /// needs a matching slot and a same-named attachment in the skeleton's template skin, since the
    /// attachment found there is what gets cloned and remapped.
    /// </summary>
    private static void UpdateRuntimeSkin(string team, string skinName, SkeletonAnimation skeletonAnimation, Sprite arm, Sprite eye, Sprite head, Sprite kickLf, Sprite kickRt, Sprite legs, Sprite mouth, Sprite stepLf, Sprite stepRt, Sprite torso, Sprite tail)
    {
        skeletonAnimation.gameObject.SetActive(true);

        Skeleton skeleton = skeletonAnimation.skeleton;


        // Cached path: the stored skin is reused and slots and pose are reset the same way as
        // after a build, without touching the passed sprites.
        if (teamSkins.ContainsKey(team + skinName))
        {
            skeletonAnimation.Skeleton.Skin = teamSkins[team + skinName];
            skeleton.SetSlotsToSetupPose();
            skeletonAnimation.AnimationState.Apply(skeletonAnimation.Skeleton);
            return;
        }

        var newSkin = new Skin("my new skin");
        // Clones are remapped against the first material of the first atlas asset, and the same
        // material seeds the repack below.
        Material runtimeMaterial = skeletonAnimation.skeletonDataAsset.atlasAssets[0].materials[0];

        // Every clone below is taken from this template skin, and each slot is found by name in
        // the live skeleton.
        Skin currentSkin = skeleton.Data.FindSkin("template");

        if (arm != null)
        {
            var slotIndex = skeleton.FindSlotIndex("arm");
            var attachment = currentSkin.GetAttachment(slotIndex, "arm");
            var attachmentClone = attachment.GetRemappedClone(arm, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "arm", attachmentClone);
        }

        // The single eye sprite is cloned twice, once for eyeLf and once for eyeRt, so both eyes
        // use the same image.
        if (eye != null)
        {
            var slotIndex = skeleton.FindSlotIndex("eyeLf");
            var attachment = currentSkin.GetAttachment(slotIndex, "eyeLf");
            var attachmentClone = attachment.GetRemappedClone(eye, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "eyeLf", attachmentClone);
        }

        if (eye != null)
        {
            var slotIndex = skeleton.FindSlotIndex("eyeRt");
            var attachment = currentSkin.GetAttachment(slotIndex, "eyeRt");
            var attachmentClone = attachment.GetRemappedClone(eye, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "eyeRt", attachmentClone);
        }

        if (head != null)
        {
            var slotIndex = skeleton.FindSlotIndex("head");
            var attachment = currentSkin.GetAttachment(slotIndex, "head");
            var attachmentClone = attachment.GetRemappedClone(head, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "head", attachmentClone);
        }

        if (kickLf != null)
        {
            var slotIndex = skeleton.FindSlotIndex("kickLf");
            var attachment = currentSkin.GetAttachment(slotIndex, "kickLf");
            var attachmentClone = attachment.GetRemappedClone(kickLf, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "kickLf", attachmentClone);
        }

        if (kickRt != null)
        {
            var slotIndex = skeleton.FindSlotIndex("kickRt");
            var attachment = currentSkin.GetAttachment(slotIndex, "kickRt");
            var attachmentClone = attachment.GetRemappedClone(kickRt, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "kickRt", attachmentClone);
        }

        if (legs != null)
        {
            var slotIndex = skeleton.FindSlotIndex("legs");
            var attachment = currentSkin.GetAttachment(slotIndex, "legs");
            var attachmentClone = attachment.GetRemappedClone(legs, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "legs", attachmentClone);
        }

        if (mouth != null)
        {
            var slotIndex = skeleton.FindSlotIndex("mouth");
            var attachment = currentSkin.GetAttachment(slotIndex, "mouth");
            var attachmentClone = attachment.GetRemappedClone(mouth, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "mouth", attachmentClone);
        }

        if (stepLf != null)
        {
            var slotIndex = skeleton.FindSlotIndex("stepLf");
            var attachment = currentSkin.GetAttachment(slotIndex, "stepLf");
            var attachmentClone = attachment.GetRemappedClone(stepLf, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "stepLf", attachmentClone);
        }

        if (stepRt != null)
        {
            var slotIndex = skeleton.FindSlotIndex("stepRt");
            var attachment = currentSkin.GetAttachment(slotIndex, "stepRt");
            var attachmentClone = attachment.GetRemappedClone(stepRt, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "stepRt", attachmentClone);
        }

        if (torso != null)
        {
            var slotIndex = skeleton.FindSlotIndex("torso");
            var attachment = currentSkin.GetAttachment(slotIndex, "torso");
            var attachmentClone = attachment.GetRemappedClone(torso, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "torso", attachmentClone);
        }

        if (tail != null)
        {
            var slotIndex = skeleton.FindSlotIndex("tail");
            var attachment = currentSkin.GetAttachment(slotIndex, "tail");
            var attachmentClone = attachment.GetRemappedClone(tail, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "tail", attachmentClone);
        }

        // Repacking combines the cloned attachments into one skin; the scratch skin is cleared
        // once the repacked one exists.
        if (newSkin.Attachments.Count > 0)
        {
            Material outlineMaterialClone;
            Texture2D outlineAtlasTextureClone;
            var repackedSkin = newSkin.GetRepackedSkin("Repacked skin", runtimeMaterial, out outlineMaterialClone, out outlineAtlasTextureClone);
            newSkin.Clear();

            skeletonAnimation.Skeleton.Skin = repackedSkin;
            // Add cannot meet a duplicate key here because a cached key already returned on the
            // path above.
            teamSkins.Add(team + skinName, repackedSkin);
        }
        else
        {
            // With no sprites found the empty skin is still assigned and cached, so later calls
            // for this key reuse it until ClearAllSkins even if the sprites become available.
            skeletonAnimation.Skeleton.Skin = newSkin;
            teamSkins.Add(team + skinName, newSkin);
        }

        //скины учитваются только после первого анимированного кадра, поэтом делаем вызов SetSlotsToSetupPose и Apply здесь после присвоения скина.
        skeleton.SetSlotsToSetupPose();
        skeletonAnimation.AnimationState.Apply(skeletonAnimation.Skeleton);
    }
}
