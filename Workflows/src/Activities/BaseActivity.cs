/*
 * Empty Elsa activity base from which the workflow activities here derive.
 */
using Elsa.ActivityResults;
using Elsa.Services;
using Elsa.Services.Models;

namespace Workflows.Activities
{
    public class BaseActivity : Activity
    {
    }
}
