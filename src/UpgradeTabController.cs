/*
 * Upgrades tab type, inheriting all behavior from TabController without changes.
 */
using UnityEngine;

public class UpgradeTabController : TabController
{
}
