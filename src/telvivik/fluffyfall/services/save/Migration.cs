/*
 * Base for one attempt at loading an older save format and converting it to the current
 * Save.Content; MigrationIndex is used in log messages.
 */
namespace telvivik.fluffyfall.services.save
{
    using quarefen.saver;
    using telvivik.fluffyfall.services.save.v1_0_13;
    using System;
    using UnityEngine;
    
    public abstract class Migration
    {
        public abstract int MigrationIndex { get; }

        public abstract void LoadAndMigrate(MonoBehaviour agent, Action<bool, Save.Content> onMigrationComlete);
    }
}
