/*
 * Special-offers tab type that adds nothing to TabController's inherited behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpecialTabController : TabController
{
}
