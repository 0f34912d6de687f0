/*
 * Declares SkillJsonCreate, a plain class with no members.
 */
using ValroVo;
using Newtonsoft.Json;
using UnityEngine;

public class SkillJsonCreate 
{
}
