/*
 * Brings the custom field schema up to date by running versioned upgrade steps registered in a
 * static dictionary. When the version table does not exist yet, every registered step runs.
 * Otherwise the versions already recorded are removed, and the rest run in ascending version
 * order. Each step changes the schema on its own connection and transactions, then records its
 * version through CustomToolVersion, so a step that throws leaves no record and runs again on the
 * next call.
 */
using DALRINOR.Common.DB.PCL;
using DALRINOR.Common.DB.PCL.DAL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALRINOR.Entity.Storage
{
    internal static class CustomFieldDBUpgrades
    {
        static CustomFieldDBUpgrades()
        {
            // Keys must be strings that Version.Parse accepts, because pending steps are sorted by
            // them; for example, "2020.07.0" parses as 2020.7.0 and sorts before 2020.10.0.
            Upgrades = new Dictionary<string, Action<CustomFieldDBContext>>();

            Upgrades.Add("2020.07.0", CustomFieldUpgrade202007);

            Upgrades.Add("2020.10.0", CustomFieldUpgrade202010);
        }

        public static Dictionary<string, Action<CustomFieldDBContext>> Upgrades;


        public static void ApplyApplicableDBUpgrades(CustomFieldDBContext dbContext)
        {
            var table = dbContext.CustomToolVersion.EntityInitializer.Table;
            var query = dbContext.CustomToolVersion.EntityInitializer.LanguageService.TableExists(table);
            // The existence check comes first because reading the recorded versions needs the
            // table.
            var tableExists = DALUtils.Inline.GetBoolean(dbContext.ConnectionProvider, query);

            if (!tableExists)
            {
                // In this branch the steps run in the dictionary's enumeration order, not the
                // version sort used further down.
                foreach (var upgrade in Upgrades)
                {
                    upgrade.Value.Invoke(dbContext);
                }
                return;
            }

            var executedVersions = dbContext.CustomToolVersion.Retrieve();
            // A copy is taken so that removing executed versions does not change the shared
            // registry.
            var upgradesToApply = Upgrades.ToDictionary(pair => pair.Key, pr => pr.Value);

            // For example, with only "2020.07.0" recorded, just the "2020.10.0" step remains.
            foreach (var ver in executedVersions)
            {
                if (upgradesToApply.ContainsKey(ver.VersionString))
                {
                    upgradesToApply.Remove(ver.VersionString);
                }
            }

            foreach (var upgrade in upgradesToApply.OrderBy(kvp => Version.Parse(kvp.Key)))
            {
                upgrade.Value.Invoke(dbContext);
            }
        }

        private static void CustomFieldUpgrade202010(CustomFieldDBContext dbContext)
        {
            // This step checks for its own version row and returns if it is found, so a repeated
            // call changes nothing.
            var verExists = dbContext.CustomToolVersion
                .Where(ctv => ctv.VersionString == "2020.10.0").FirstOrDefault();
            if (verExists != null)
            {
                return;
            }

            using (var connection = dbContext.ConnectionProvider.CreateConnection())
            {
                connection.Open();

                // The ALTER is skipped when the column already exists; any other failure
                // propagates, so no version row is recorded below.
                try
                {
                    using (var transaction = connection.BeginTransaction())
                    {
                        DALUtils.Inline.ExecuteNonQuery(transaction, @"IF COL_LENGTH('CustomFields.CustomColumn', 'PropertyName') IS NULL ALTER TABLE CustomFields.CustomColumn ADD [PropertyName] VARCHAR(100) NOT NULL DEFAULT ''");
                        transaction.Commit();
                    }
                }
                catch (Exception) { throw; }
            }

            dbContext.CustomToolVersion.Create(new CustomToolsVersion { VersionString = "2020.10.0" });
        }

        private static void CustomFieldUpgrade202007(CustomFieldDBContext dbContext)
        {
            using (var connection = dbContext.ConnectionProvider.CreateConnection())
            {
                connection.Open();

                // The add-columns batch is committed separately because the next batch refers to
                // DisplayName, which has to exist first. Each ALTER is skipped when its column
                // already exists; any other failure propagates, so Description is not dropped.
                try
                {
                    using (var transaction = connection.BeginTransaction())
                    {
                        DALUtils.Inline.ExecuteNonQuery(transaction, @"IF COL_LENGTH('CustomFields.CustomColumnTypeLookup', 'DisplayName') IS NULL ALTER TABLE CustomFields.CustomColumnTypeLookup ADD [DisplayName] VARCHAR(25) NOT NULL DEFAULT ''
                              IF COL_LENGTH('CustomFields.CustomColumnTypeLookup', 'DetailedDescription') IS NULL ALTER TABLE CustomFields.CustomColumnTypeLookup ADD [DetailedDescription] VARCHAR(max) NOT NULL DEFAULT ''
                              IF COL_LENGTH('CustomFields.CustomColumnTypeLookup', 'Guid') IS NULL ALTER TABLE CustomFields.CustomColumnTypeLookup ADD [Guid] VARCHAR(36) NOT NULL DEFAULT ''");
                        transaction.Commit();
                    }
                }
                catch (Exception) { throw; }

                try
                {
                    using (var transaction = connection.BeginTransaction())
                    {
                        // Guarded by Description still existing, so the copy, both drops and the
                        // four CustomColumn additions run at most once. Once they have run,
                        // Description is gone and the whole block is skipped.
                        DALUtils.Inline.ExecuteNonQuery(transaction, @"IF COL_LENGTH('CustomFields.CustomColumnTypeLookup', 'Description') IS NOT NULL BEGIN
                              EXECUTE sp_executesql N'UPDATE CustomFields.CustomColumnTypeLookup SET DisplayName=Description' 
                              ALTER TABLE CustomFields.CustomColumnTypeLookup DROP COLUMN Description
                              ALTER TABLE CustomFields.CustomColumnTypeLookup DROP COLUMN DefaultValue

                              ALTER TABLE CustomFields.CustomColumn ADD [IsNew] [bit] NOT NULL DEFAULT 0
                              ALTER TABLE CustomFields.CustomColumn ADD [IsUpdated] [bit] NOT NULL DEFAULT 0
                              ALTER TABLE CustomFields.CustomColumn ADD [IsDeleted] [bit] NOT NULL DEFAULT 0
                              ALTER TABLE CustomFields.CustomColumn ADD [Guid] [varchar](36) NOT NULL DEFAULT ''
                              END");
                        transaction.Commit();
                    }
                }
                catch (Exception) { throw; }

                // Rewrites the seven default custom types through the CustomType set, after both
                // schema batches have committed.
                dbContext.CustomType.Update(CustomType.DefaultCustomTypes.Boolean);
                dbContext.CustomType.Update(CustomType.DefaultCustomTypes.LookupType);
                dbContext.CustomType.Update(CustomType.DefaultCustomTypes.DateTime);
                dbContext.CustomType.Update(CustomType.DefaultCustomTypes.Integer);
                dbContext.CustomType.Update(CustomType.DefaultCustomTypes.RealNumber);
                dbContext.CustomType.Update(CustomType.DefaultCustomTypes.LongNote);
                dbContext.CustomType.Update(CustomType.DefaultCustomTypes.String);
            }

            // The context manager ensures the context exists before the version row is written.
            // Unlike the 2020.10.0 step, this step does not check for an existing version row
            // first.
            var contextManager = new DBContextManager(dbContext, dbContext.LanguageService);
            contextManager.EnsureDBContextExists();

            dbContext.CustomToolVersion.Create(new CustomToolsVersion { VersionString = "2020.07.0" });
        }


    }
}
