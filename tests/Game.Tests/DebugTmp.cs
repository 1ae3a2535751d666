using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
namespace Game.Tests {
public class DebugTmp {
  private readonly ITestOutputHelper o; public DebugTmp(ITestOutputHelper o){this.o=o;}
  [Fact] public void D() {
    Run.Scene("DDDLevel3", "ControlsButtonInfoShown\tint\t1", "RecenterHelpShown\tint\t1","HintShown-HINT_FOLLOW_ARROW\tint\t1", "HintShown-HINT_TARGET_OBJECTS\tint\t1", "LevelPart\tint\t2");
    var cam = GameObject.FindGameObjectWithTag("MainCamera").transform;
    Run.Input("wait 4", "tap 640 360");
    for (int i=0;i<20;i++){ Run.Input("wait 1"); o.WriteLine(Time.time + " body " + cam.parent.position + " hp " + cam.GetComponent<PlayerHealth>().GetHealthPercentage() + " " + string.Join("|",Commands.Screen().Where(s=>!s.Contains("Part") && !s.Contains("Score") && !s.Contains("Music")))); 
      foreach (var e in EngineLoop.Live<EnemyController>()) o.WriteLine("   " + e.transform.parent?.name + " model " + e.enemyModel?.transform.position + " dead " + e.IsDead() + " inn " + e.IsInnocent()); }
    o.WriteLine(Run.Output());
  }
}}
