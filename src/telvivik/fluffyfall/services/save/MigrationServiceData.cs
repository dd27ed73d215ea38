/*
 * Empty settings asset that only supplies MigrationService's settings type.
 */
namespace telvivik.fluffyfall.services.save
{
    using quarefen.core;
    using UnityEngine;

    public class MigrationServiceData : ServiceSettings
    {

    }
}
