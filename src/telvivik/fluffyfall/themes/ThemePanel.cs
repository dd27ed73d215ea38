using quarefen.core;
using telvivik.fluffyfall.data;
using telvivik.fluffyfall.services.save;
using UnityEngine;
using UnityEngine.UI;

namespace telvivik.fluffyfall.themes
{
    /// <summary>
    /// One page of the theme strip: the theme's name, translated from its id ("THEME COLOR"),
    /// and its owned skins out of all, for example "3/8".
    /// </summary>
    public class ThemePanel : MonoBehaviour
    {
        [SerializeField] private Text themeName;
        [SerializeField] private Text themeCount;

        private ThemeSheet theme;

        public void Init(ThemeSheet theme)
        {
            this.theme = theme;
            themeName.text = DataManager.Instance.Translation["THEME " + theme.themeId.ToString().ToUpper()];
            UpdateThemeDisplay();
        }

        public void UpdateThemeDisplay()
        {
            SaveService saveService = Services.GetService<SaveService>();
            themeCount.text = saveService.Save.GetSkinCount(theme.themeId) + "/" + DataManager.Instance.Skins[theme.themeId].Count;
        }
    }
}
