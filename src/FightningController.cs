using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

/// <summary>
/// On the player: the characters fighting the player (those attacking it), of which the first few are active (may hit
/// now), and the player's combo index. An enemy leaves the list when it is gone, dead or attacks no more.
/// </summary>
public class FightningController : MonoBehaviour
{
    public static FightningController Instance;

    [SerializeField]
    private int _activeEnemiesCount = 2;

    private List<GTAThirdPersonCharacter> _enemies = new List<GTAThirdPersonCharacter>();
    private int _comboIndex;

    public List<GTAThirdPersonCharacter> Enemies
    {
        get { return _enemies; }
    }

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        _enemies.RemoveAll(e => !e || !e.GetComponent<AICharacter>() ||
                                e.GetComponent<AICharacter>().CurrentState != AICharacterState.Attack ||
                                e.GetComponent<AICharacter>().AttackTarget != transform);
        if (_enemies.Count == 0)
        {
            _comboIndex = 0;
        }
    }

    /// <summary>
    /// Takes the character as an enemy; a dead player takes none.
    /// </summary>
    public bool AddEnemy(GTAThirdPersonCharacter enemy)
    {
        if (GetComponent<CharLife>().CurrentHealth <= 0)
            return false;

        if (!_enemies.Contains(enemy))
            _enemies.Add(enemy);
        return true;
    }

    public bool IsActiveEnemy(GTAThirdPersonCharacter enemy)
    {
        int index = _enemies.IndexOf(enemy);
        return index >= 0 && index < _activeEnemiesCount;
    }

    public void IncreaseComboIndex()
    {
        _comboIndex++;
    }
}
