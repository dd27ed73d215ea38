/*
 * Reads the save file under SAVE_NAME as JSON straight into the current Save.Content, with no
 * field conversion. The loader's success flag and content go to the caller unchanged, and a
 * failure lets MigrationService try the next migration.
 */
namespace telvivik.fluffyfall.services.save
{
    using quarefen.saver;
    using telvivik.fluffyfall.services.save.v1_0_13;
    using System;
    using UnityEngine;

    public class Migration_0_to_1_0_13 : Migration
    {
        private const string SAVE_NAME = "telvivik.fluffyfall.data.Save+Content";

        public override int MigrationIndex { get { return 0; } }

        private JsonFileSaver<Save.Content> loader;

        public override void LoadAndMigrate(MonoBehaviour agent, Action<bool, Save.Content> onMigrationComplete)
        {
            loader = new JsonFileSaver<Save.Content>();
            loader.Load(agent, SAVE_NAME, onMigrationComplete);
        }
    }
}
