/*
 * Adds five application types to Elsa's JavaScript type-definition collection, so workflow scripts
 * get typings for them.
 */
using Application.Requests.Identity;
using Application.Responses.Identity;
using Application.Responses.Provider;
using Elsa.Scripting.JavaScript.Services;
using Infrastructure.Models.Identity;
using Shared.Wrapper;
using System;
using System.Collections.Generic;

namespace Workflows.Providers.TypeDefinitionProviders
{
    public class CustomTypeDefinitionProvider : TypeDefinitionProvider
    {
        /// <summary>
        /// The types are yielded lazily in this fixed order each time definitions are collected.
        /// Adding a yield here is enough to include another type.
        /// </summary>
        public override IEnumerable<Type> CollectTypes(TypeDefinitionContext context)
        {
            yield return typeof(RegisterRequest);
            yield return typeof(ApplicationUser);
            yield return typeof(Result);
            yield return typeof(ProviderAccountResponse);
            yield return typeof(PlayerResponse);
        }
    }
}
