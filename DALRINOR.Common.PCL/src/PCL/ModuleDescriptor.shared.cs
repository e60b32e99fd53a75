/*
 * Describes a module as a tree of assets. Each Asset names a type, the activity types that apply
 * to it and its child assets, and the descriptor holds the top-level shape assets. Collections are
 * stored as passed, without copying.
 */
using System;
using System.Collections.Generic;

namespace DALRINOR.Common.PCL
{
    public class ModuleDescriptor
    {
        public ModuleDescriptor(IEnumerable<Asset> shapeAssets)
        {
            ShapeAssets = shapeAssets;
        }

        public IEnumerable<Asset> ShapeAssets { get; }
    }

    public class Asset
    {
        public Asset(Type type, IEnumerable<Activity> applicableActivities, IEnumerable<Asset> subAssets = null)
        {
            Type = type;
            ApplicableActivities = applicableActivities;
            // A null child list becomes an empty list, so SubAssets can be enumerated without a
            // null check.
            SubAssets = subAssets ?? new List<Asset>();
        }

        public Type Type { get; }

        public IEnumerable<Activity> ApplicableActivities { get; }

        public IEnumerable<Asset> SubAssets { get; }
    }

    public class Activity
    {
        public Activity(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }
}
