/*
 * Draws a random gacha skin. It first decides shininess: forced, forbidden, or rolled against a
 * probability that a skin attribute raises and a rainbow day doubles. It then filters the skin
 * catalogue and picks uniformly among what remains. It returns null when the filters leave
 * nothing, and callers such as the calendar handle that case.
 */
using quarefen.core;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.luckyspin;
using telvivik.fluffyfall.rainbowday;
using telvivik.fluffyfall.services.save;
using telvivik.fluffyfall.skins;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Rarity = telvivik.fluffyfall.skins.Rarity;

namespace telvivik.fluffyfall.services
{
    public class RandomSkinService : Service<RandomSkinServiceData>
    {
        private SaveService saveService;

        protected override void DoInit()
        {
            saveService = Services.GetService<SaveService>();
        }

        public Skin PickRandomSkin(out bool isShiny, bool noDuplicates = false, bool forceShiny = false, bool noShiny = false, List<Skin> excludedSkins = null)
        {
            Kilogger.Debug("RANDOM SKIN SERVICE :: RANDOM PARAMTERS ----------------------- ");
            Kilogger.Debug("RANDOM SKIN SERVICE :: RANDOM PARAMTERS NO DUPLICATES " + noDuplicates);
            Kilogger.Debug("RANDOM SKIN SERVICE :: RANDOM PARAMTERS FORCE SHINY " + forceShiny);
            Kilogger.Debug("RANDOM SKIN SERVICE :: RANDOM PARAMTERS NO SHINY " + noShiny);
            if (excludedSkins != null)
            {
                foreach (var skin in excludedSkins)
                {
                    Kilogger.Debug("RANDOM SKIN SERVICE :: EXCLUDED " + skin.name);
                }
            }


            // noShiny is applied last, so it wins over forceShiny when both are set.
            isShiny = forceShiny ? true : RandomizeShinyness();
            isShiny = noShiny ? false : isShiny;
            Kilogger.Debug("RANDOM SKIN SERVICE :: RANDOM SHINYNESS IS " + isShiny);
            Skin randomSkin = SelectRandomSkin(isShiny, noDuplicates, excludedSkins);
            if (randomSkin != null)
            {
                Kilogger.Debug("RANDOM SKIN SERVICE :: RANDOM SKIN IS " + randomSkin.name);
            }
            else
            {
                Kilogger.Debug("RANDOM SKIN SERVICE :: RANDOM SKIN IS NONE");
            }

            return randomSkin;
        }

        private Skin SelectRandomSkin(bool shiny, bool noDuplicates, List<Skin> excludedSkins)
        {
            List<Skin> availableSkins = new List<Skin>(DataManager.Instance.Skins.skins);

            // Special-rarity and non-gacha skins always go, shiny-only skins go unless the pick is
            // shiny, and excluded skins are matched by guid.
            availableSkins.RemoveAll(s => s.rarity == Rarity.Special);
            availableSkins.RemoveAll(s => !s.availableInGatcha);
            availableSkins.RemoveAll(s => !shiny && s.onlyShinyInGatcha);
            if (excludedSkins != null)
            {
                availableSkins.RemoveAll(s => excludedSkins.Find(ex => ex.guid == s.guid) != null);
            }
            if (noDuplicates)
            {
                // For a shiny pick, only skins already owned as shiny count as duplicates, so an
                // owned non-shiny skin can still be picked.
                availableSkins.RemoveAll(s =>
                {
                    return shiny ? s.IsShiny && s.IsOwned : s.IsOwned;
                });
            }
            if (availableSkins.Count == 0)
            {
                return null;
            }

            Kilogger.Debug("RANDOM SKIN SERVICE :: SELECTING RANDOM SKIN FROM " + availableSkins.Count + " POSSIBILITIES");
            // The integer Range excludes the upper bound, so each index from 0 to Count-1 has an
            // equal chance.
            int randomIndex = UnityEngine.Random.Range(0, availableSkins.Count);

            return availableSkins[randomIndex];
        }

        private bool RandomizeShinyness()
        {
            // Example: a base of 0.05 plus a 0.05 attribute bonus gives 0.10, which a rainbow day
            // doubles to 0.20, about a one-in-five chance; a probability above 1 always yields
            // shiny.
            float proba = DataManager.Instance.Skins.shinyProbability;
            proba += saveService.Save.HasSkinAttribute(skins.Attribute.ShinyLootProbaUp) ? DataManager.Instance.Skins.moreShinyAttributeBonus : 0.0f;
            proba *= RainbowDayManager.Instance.IsRainbowDay ? 2.0f : 1.0f;
            float value = UnityEngine.Random.value;
            return value < proba;
        }
    }
}
