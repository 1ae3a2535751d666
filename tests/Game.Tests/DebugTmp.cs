using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
namespace Game.Tests {
public class DebugTmp {
  private readonly ITestOutputHelper o; public DebugTmp(ITestOutputHelper o){this.o=o;}
  [Fact] public void D() {
    Run.Scene("DDDLevel3", "ControlsButtonInfoShown\tint\t1", "RecenterHelpShown\tint\t1","HintShown-HINT_FOLLOW_ARROW\tint\t1", "HintShown-HINT_TARGET_OBJECTS\tint\t1");
    var body = GameObject.FindGameObjectWithTag("MainCamera").transform.parent;
    var arrow = body.Find("PlayerCamera/NavigationArrow");
    for (int i=0;i<16;i++){ Run.Input("wait 1"); o.WriteLine(Time.time+" "+body.position+" "+body.eulerAngles+" arrow "+arrow.localEulerAngles + " cam " + body.Find("PlayerCamera").eulerAngles); }
    o.WriteLine(Run.Output());
  }
}}
