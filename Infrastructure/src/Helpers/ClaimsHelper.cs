using Application.Responses.Identity;
using System.Collections.Generic;
using System.Reflection;

namespace Infrastructure.Helpers
{
    public static class Permissions
    {
        public static class Roles
        {
            public const string View = "Permissions.Roles.View";
            public const string Create = "Permissions.Roles.Create";
            public const string Delete = "Permissions.Roles.Delete";
        }

        public static class RoleClaims
        {
            public const string View = "Permissions.RoleClaims.View";
            public const string Edit = "Permissions.RoleClaims.Edit";
        }

        public static class AccessPoints
        {
            public const string View = "Permissions.AccessPoints.View";
            public const string Create = "Permissions.AccessPoints.Create";
            public const string Delete = "Permissions.AccessPoints.Delete";
            public const string Export = "Permissions.AccessPoints.Export";
        }
    }

    public static class ClaimsHelper
    {
        public const string PermissionClaimType = "Permission";

        /// <summary>
        /// Adds every permission constant of <see cref="Permissions"/>, grouped by its module.
        /// </summary>
        public static void GetAllPermissions(this List<RoleClaimResponse> allPermissions)
        {
            foreach (var module in typeof(Permissions).GetNestedTypes())
            {
                foreach (var field in module.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    allPermissions.Add(new RoleClaimResponse { Type = PermissionClaimType, Value = field.GetValue(null).ToString(), Group = module.Name });
                }
            }
        }
    }
}
