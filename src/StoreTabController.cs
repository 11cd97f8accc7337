/*
 * Store tab type that inherits every behavior from TabController unchanged.
 */
using UnityEngine;

public class StoreTabController : TabController
{
}
