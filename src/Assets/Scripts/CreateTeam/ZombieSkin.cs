/*
 * Builds and caches a runtime Spine skin for a zombie, keyed only by the team string.
 * ChangeZombieSkin fetches each part sprite from ServiceSprites as team_part, gathers numbered box
 * sprites into a list that keeps their positions, and hands everything to UpdateRuntimeSkin. That
 * method reuses a cached skin when one exists; otherwise it clones the matching attachments of the
 * template skin onto the found sprites, repacks them into one skin, caches and assigns it. The
 * static cache outlives any single skeleton and is emptied only by ClearAllSkins.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;
using Spine;


public class ZombieSkin
{
    #region  team skins runtime cached
    /// <summary>
    /// One entry per team string with no variant label in the key, so a team has at most one cached
    /// zombie look.
    /// </summary>
    private static Dictionary<string, Skin> zombieSkins = new Dictionary<string, Skin>();

    /// <summary>
    /// Tells whether UpdateRuntimeSkin has already built and stored a skin for this team.
    /// </summary>
    public static bool CheckIfPooled(string team)
    {
        return zombieSkins.ContainsKey(team);
    }

    /// <summary>
    /// After this, every ChangeZombieSkin call rebuilds from sprites, picking up any sprites that
    /// were missing when the old entry was cached.
    /// </summary>
    public static void ClearAllSkins()
    {
        zombieSkins.Clear();
        zombieSkins = new Dictionary<string, Skin>();
    }

    #endregion

    /// <summary>
    /// Unlike the player kit there is no mouth sprite; the extra parts cover ground layers,
    /// headDead and headScream, two brows and second tail and arm slots.
    /// </summary>
    public static void ChangeZombieSkin(string team, SkeletonAnimation skeletonAnimation)
    {
        Sprite arm = ServiceSprites.Instance.GetZombieSkinByName(team + "_arm");
        Sprite eye = ServiceSprites.Instance.GetZombieSkinByName(team + "_eye");
        Sprite head = ServiceSprites.Instance.GetZombieSkinByName(team + "_head");
        Sprite kickLf = ServiceSprites.Instance.GetZombieSkinByName(team + "_kickLf");
        Sprite kickRt = ServiceSprites.Instance.GetZombieSkinByName(team + "_kickRt");
        Sprite legs = ServiceSprites.Instance.GetZombieSkinByName(team + "_legs");
        Sprite stepLf = ServiceSprites.Instance.GetZombieSkinByName(team + "_stepLf");
        Sprite stepRt = ServiceSprites.Instance.GetZombieSkinByName(team + "_stepRt");
        Sprite torso = ServiceSprites.Instance.GetZombieSkinByName(team + "_torso");
        Sprite tail = ServiceSprites.Instance.GetZombieSkinByName(team + "_tail");
        Sprite groundFG = ServiceSprites.Instance.GetZombieSkinByName(team + "_groundFG");
        Sprite groundBG = ServiceSprites.Instance.GetZombieSkinByName(team + "_groundBG");
        Sprite headDead = ServiceSprites.Instance.GetZombieSkinByName(team + "_headDead");
        Sprite headScream = ServiceSprites.Instance.GetZombieSkinByName(team + "_headScream");
        Sprite eyeBrow = ServiceSprites.Instance.GetZombieSkinByName(team + "_eyeBrow");
        Sprite eyeBrow2 = ServiceSprites.Instance.GetZombieSkinByName(team + "_eyeBrow2");
        Sprite tail02 = ServiceSprites.Instance.GetZombieSkinByName(team + "_tail02");
        Sprite arm02 = ServiceSprites.Instance.GetZombieSkinByName(team + "_arm02");

        // Index i - 1 holds box i so the number survives gaps: with only box1 and box3 present the
        // list is [box1, null, box3]. Boxes missing after the last found one are not padded, so
        // the list can be shorter than 10 or empty.
        List<Sprite> boxSprites = new List<Sprite>();

        for (int i = 1; i <= 10; i++)
        {
            Sprite box = ServiceSprites.Instance.GetZombieSkinByName(team + "_box" + i);
            if(box != null)
            {
                // Pads with nulls up to position i - 1 before adding, keeping each found box at
                // its own number.
                while (boxSprites.Count < i - 1)
                    boxSprites.Add(null);
                boxSprites.Add(box);
            }
        }       

        UpdateRuntimeSkin(team, skeletonAnimation, arm, eye, head, kickLf, kickRt, legs, stepLf, stepRt, torso, tail, groundBG, groundFG, headDead, headScream, eyeBrow, eyeBrow2, tail02, arm02, boxSprites);
    }

    /// <summary>
    /// Parameters arrive in the order groundBG then groundFG, matching the call above. Each
    /// non-null sprite needs a slot and same-named attachment in the template skin, because that
    /// attachment is what gets cloned.
    /// </summary>
    private static void UpdateRuntimeSkin(string team, SkeletonAnimation skeletonAnimation, Sprite arm, Sprite eye, Sprite head, Sprite kickLf, Sprite kickRt, Sprite legs, Sprite stepLf, Sprite stepRt, Sprite torso, Sprite tail, Sprite groundBG, Sprite groundFG, Sprite headDead, Sprite headScream, Sprite eyeBrow, Sprite eyeBrow2,  Sprite tail02, Sprite arm02, List<Sprite> boxSprites)
    {
        skeletonAnimation.gameObject.SetActive(true);

        Skeleton skeleton = skeletonAnimation.skeleton;

        // Cached path: the passed sprites are ignored and the stored skin is reapplied with slots
        // reset to setup pose.
        if (zombieSkins.ContainsKey(team))
        {
            skeletonAnimation.Skeleton.Skin = zombieSkins[team];
            skeleton.SetSlotsToSetupPose();
            skeletonAnimation.AnimationState.Apply(skeletonAnimation.Skeleton);
            return;
        }

        var newSkin = new Skin("my new skin");
        // Clones are remapped against the first material of the first atlas asset; the repack
        // below starts from the same material.
        Material runtimeMaterial = skeletonAnimation.skeletonDataAsset.atlasAssets[0].materials[0];

        // Every clone below comes from this template skin, and each slot is found by name in the
        // live skeleton.
        Skin currentSkin = skeleton.Data.FindSkin("template");

        if (arm != null)
        {
            var slotIndex = skeleton.FindSlotIndex("arm");
            var attachment = currentSkin.GetAttachment(slotIndex, "arm");
            var attachmentClone = attachment.GetRemappedClone(arm, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "arm", attachmentClone);
        }

        // The one eye sprite fills both eyeLf and eyeRt.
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

        // Ground, alternate head, brow, second tail and second arm parts follow the same
        // clone-and-remap pattern, each skipped when its sprite was not found.
        if (groundFG != null)
        {
            var slotIndex = skeleton.FindSlotIndex("groundFG");
            var attachment = currentSkin.GetAttachment(slotIndex, "groundFG");
            var attachmentClone = attachment.GetRemappedClone(groundFG, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "groundFG", attachmentClone);
        }

        if (groundBG != null)
        {
            var slotIndex = skeleton.FindSlotIndex("groundBG");
            var attachment = currentSkin.GetAttachment(slotIndex, "groundBG");
            var attachmentClone = attachment.GetRemappedClone(groundBG, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "groundBG", attachmentClone);
        }

        if (headDead != null)
        {
            var slotIndex = skeleton.FindSlotIndex("headDead");
            var attachment = currentSkin.GetAttachment(slotIndex, "headDead");
            var attachmentClone = attachment.GetRemappedClone(headDead, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "headDead", attachmentClone);
        }

        if (headScream != null)
        {
            var slotIndex = skeleton.FindSlotIndex("headScream");
            var attachment = currentSkin.GetAttachment(slotIndex, "headScream");
            var attachmentClone = attachment.GetRemappedClone(headScream, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "headScream", attachmentClone);
        }

        if (eyeBrow != null)
        {
            var slotIndex = skeleton.FindSlotIndex("eyeBrow");
            var attachment = currentSkin.GetAttachment(slotIndex, "eyeBrow");
            var attachmentClone = attachment.GetRemappedClone(eyeBrow, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "eyeBrow", attachmentClone);
        }

        if (eyeBrow2 != null)
        {
            var slotIndex = skeleton.FindSlotIndex("eyeBrow2");
            var attachment = currentSkin.GetAttachment(slotIndex, "eyeBrow2");
            var attachmentClone = attachment.GetRemappedClone(eyeBrow2, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "eyeBrow2", attachmentClone);
        }

        if (tail02 != null)
        {
            var slotIndex = skeleton.FindSlotIndex("tail02");
            var attachment = currentSkin.GetAttachment(slotIndex, "tail02");
            var attachmentClone = attachment.GetRemappedClone(tail02, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "tail02", attachmentClone);
        }

        if (arm02 != null)
        {
            var slotIndex = skeleton.FindSlotIndex("arm02");
            var attachment = currentSkin.GetAttachment(slotIndex, "arm02");
            var attachmentClone = attachment.GetRemappedClone(arm02, runtimeMaterial);
            newSkin.AddAttachment(slotIndex, "arm02", attachmentClone);
        }

        // Box number i maps to slot and attachment "box" + i and to list entry i - 1; null padding
        // entries are skipped so their slots get nothing in the new skin. E.g. [box1, null, box3]
        // fills box1 and box3 only.
        if (boxSprites.Count > 0)
        {
            for (int i = 1; i <= boxSprites.Count; i++)
            {
                if (boxSprites[i - 1] == null)
                    continue;
                var slotIndex = skeleton.FindSlotIndex("box" + i);
                var attachment = currentSkin.GetAttachment(slotIndex, "box" + i);
                var box = attachment.GetRemappedClone(boxSprites[i - 1], runtimeMaterial);
                newSkin.AddAttachment(slotIndex, "box" + i, box);
            }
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
            // No duplicate-key failure here, since a cached team already returned on the path
            // above.
            zombieSkins.Add(team, repackedSkin);
        }
        else
        {
            // With nothing found the empty skin is still cached, so this team keeps it on later
            // calls until ClearAllSkins.
            skeletonAnimation.Skeleton.Skin = newSkin;
            zombieSkins.Add(team, newSkin);
        }

        //скины учитваются только после первого анимированного кадра, поэтом делаем вызов SetSlotsToSetupPose и Apply здесь после присвоения скина.
        skeleton.SetSlotsToSetupPose();        
        skeletonAnimation.AnimationState.Apply(skeletonAnimation.Skeleton);
    }
}
