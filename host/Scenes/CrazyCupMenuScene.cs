// The "CrazyCupMenu" scene: the Crazy Cup's level selection (CrazyModeLevelSelection), a preview per level in a
// horizontal scroll 1100 px apart, and the reward roulette that opens by itself when a reward is waiting.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    public static class CrazyCupMenuScene
    {
        public static void Build(Scene scene)
        {
            var popUp = scene.Add<PopUpUI>("PopUp");
            Fill(popUp);
            var rateUs = scene.Add<RateUs>();
            Fill(rateUs);
            var selection = scene.Add<CrazyModeLevelSelection>();
            Set(selection, "popUp", popUp);
            Set(selection, "rateUs", rateUs);
            Set(selection, "popUpPanel", popUp.gameObject);
            Set(selection, "rateUsPanel", Get<GameObject>(rateUs, "rateUsPanel"));

            // A level's preview: the two teams (an image with its name beneath), the level, the stage and three stars.
            var preview = scene.Template("LevelPreview");
            ((RectTransform)preview.transform).sizeDelta = new Vector2(1100, 1000);
            var view = preview.AddComponent<CrazyModeLevelPreview>();
            foreach (var f in new[] { "playerImage", "enemyImage" })
            {
                var image = Child(preview.transform, f).AddComponent<Image>();
                Child(image.transform, "Name").AddComponent<TextMeshProUGUI>();
                Set(view, f, image);
            }
            var stages = Child(preview.transform, "Stages");
            for (int i = 0; i < 3; i++)
            {
                var star = Child(Child(stages.transform, "Stage" + i).transform, "Star", false);
                star.AddComponent<Image>();
                star.AddComponent<Animator>();
            }
            Set(view, "stagesParent", stages.transform);
            Fill(view);
            Set(selection, "levelPreviewPrefab", preview);

            Fill(selection);
            Scroll(Get<Transform>(selection, "previewParent"), selection.OnLevelPreviewScrollValueChanged);
            var fieldSprites = Get<List<Sprite>>(selection, "fieldSprites");
            foreach (var config in ServiceXML.Instance.GetAllCCConfigs()) fieldSprites.Add(Blank(config.fieldId));
            foreach (var f in new[] { "settingsPanel", "levelSelectionPanel" }) Get<GameObject>(selection, f).SetActive(false);

            CrazyCupScene.RewardPanel(scene, popUp);
        }
    }
}
