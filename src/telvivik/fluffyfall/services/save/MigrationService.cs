/*
 * Tries the known save migrations one after another until one loads, and reports the converted
 * content or a failure through one callback. Each attempt is asynchronous, and the next one starts
 * only from inside the failed attempt's callback.
 */
namespace telvivik.fluffyfall.services.save
{
    using quarefen.core;
    using telvivik.fluffyfall.services.save.v1_0_13;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class MigrationService : Service<MigrationServiceData>
    {
        #region ATTRIBUTES

        /// <summary>
        /// A fresh stack is built on each access. The last pushed pops first, so the binary
        /// migration (index 1) is tried before the JSON one (index 0).
        /// </summary>
        private Stack<Migration> Migrations
        {
            get
            {
                Stack<Migration> migrations = new Stack<Migration>();
                migrations.Push(new Migration_0_to_1_0_13());
                migrations.Push(new Migration_1_To_1_0_13());
                return migrations;
            }
        }

        #endregion

        #region METHODS

        #region UNITY

        protected override void DoInit()
        {
            // DO NOTHING
        }
        #endregion

        #region PUBLIC
        public void Migrate(Action<bool, Save.Content> onMigrationComplete)
        {
            MigrateRecursive(Migrations, onMigrationComplete);
        }

        private void MigrateRecursive(Stack<Migration> migrations, Action<bool, Save.Content> onMigrationComplete)
        {
            // All attempts are used up, so failure is reported with null content.
            if(migrations.Count == 0)
            {
                Kilogger.Info("MIGRATION SERVICE :: NONE OF THE MIGRATIONS WORKED");
                onMigrationComplete(false, null);
                return;
            }
            Migration currentMigration = migrations.Pop();
            Kilogger.Info("MIGRATION SERVICE :: TRYING MIGRATION " + currentMigration.MigrationIndex);

            // The same stack instance is passed down, so each migration is popped and tried at
            // most once per Migrate call.
            currentMigration.LoadAndMigrate(agent, (bool success, Save.Content content) =>
            {
                if (success)
                {
                    Kilogger.Info("MIGRATION SERVICE :: MIGRATION " + currentMigration.MigrationIndex + " WORKED");
                    if (onMigrationComplete != null)
                    {
                        onMigrationComplete(success, content);
                    }
                }
                else
                {
                    Kilogger.Info("MIGRATION SERVICE :: MIGRATION " + currentMigration.MigrationIndex + " FAILED");
                    // On failure, the remaining migrations are tried next.
                    MigrateRecursive(migrations, onMigrationComplete);
                }
            });
        }
        #endregion

        #region PRIVATE

        #endregion
        #endregion
    }
}
