// Stand-in for the DOTween tweening library: the game only names its namespace in using lines.
namespace DG.Tweening { }
