using UnityEngine;

public partial class Game
{
}
