/*
 * Gives the custom character's model a single default skin. It removes any skin controller already
 * on the model and adds a new one. It then registers a skin built from the model's current
 * renderer settings, with no mesh, object, minion or projectile replacements, so choosing it
 * leaves the model looking as it already does.
 */
using System;
using R2API;
using RoR2;
using UnityEngine;
using R2API.Utils;
using RoR2.Skills;

namespace Imp
{
    public static class Skins
    {
        public static void RegisterSkins()
        {
            GameObject CustomCharacterBodyPrefab = Imp.myCharacter;
            GameObject model = CustomCharacterBodyPrefab.GetComponentInChildren<ModelLocator>().modelTransform.gameObject;
            CharacterModel characterModel = model.GetComponent<CharacterModel>();
            // Removing the existing controller leaves the new one holding the model's only skin
            // list.
            if(model.GetComponent<ModelSkinController>()) UnityEngine.Object.Destroy(model.GetComponent<ModelSkinController>());
            ModelSkinController skinController = model.AddComponent<ModelSkinController>();
            ChildLocator childLocator = model.GetComponent<ChildLocator>();

            SkinnedMeshRenderer mainRenderer = characterModel.GetFieldValue<SkinnedMeshRenderer>("mainSkinnedMeshRenderer");

            // The skin reuses the model's current renderer infos, so applying it keeps the
            // materials the model already has.
            CharacterModel.RendererInfo[] defaultRendererinfos = characterModel.baseRendererInfos;



            // Registers the display text for the name token the skin uses below.
            LanguageAPI.Add("DEFAULT_SKIN_NAME", "Default");

            SkinDef defaultSkin = LoadoutAPI.CreateNewSkinDef(new LoadoutAPI.SkinDefInfo
            {
                BaseSkins = Array.Empty<SkinDef>(),
                GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
                Icon = LoadoutAPI.CreateSkinIcon(new Color(1f, 1f, 1), new Color(0.675f, 0.225f, 0.675f), new Color(1, 1, 1), new Color(0.675f, 0.225f, 0.675f)),
                MeshReplacements = new SkinDef.MeshReplacement[0],
                Name = "DEFAULT_SKIN_NAME",
                NameToken = "DEFAULT_SKIN_NAME",
                RendererInfos = defaultRendererinfos,
                RootObject = model,
                UnlockableName = "",
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0]
            });
            // The controller's list holds just this one skin.
            skinController.skins = new SkinDef[] {
                defaultSkin
            };
        }
    }
}
