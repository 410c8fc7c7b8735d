// The start: builds the road scene and runs it on the commands typed, one a line.
using UnityEngine.SceneManagement;

var scene = new RoadScene();
System.Console.WriteLine(RoadScene.Help);
System.Console.WriteLine(scene.Show());
string line;
while (SceneManager.loaded == null && (line = System.Console.ReadLine()) != null)
{
    scene.Command(line);
    System.Console.WriteLine(scene.Show());
}
if (SceneManager.loaded != null)
{
    System.Console.WriteLine($"Loading scene {SceneManager.loaded}: that scene is not part of this example, so the drive ends here.");
}
