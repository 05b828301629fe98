using System.Collections;
using UnityEngine;

/// <summary>
/// In a character's hand: makes a magic ball (a copy of the ball object) and throws it at a target, which it damages
/// when it gets there.
/// </summary>
public class MagicAttack : MonoBehaviour
{
    [SerializeField]
    private GameObject _magicBall;
    [SerializeField]
    private float _damage = 20f;
    [SerializeField]
    private float _speed = 10f;

    private GameObject _ball;

    public void OnCreateMagicBall()
    {
        _ball = Instantiate(_magicBall, transform.position, transform.rotation);
        _ball.transform.SetParent(transform);
    }

    public void OnThrowMagicBall(CharLife target)
    {
        StartCoroutine(Fly(_ball, target));
        _ball = null;
    }

    private IEnumerator Fly(GameObject ball, CharLife target)
    {
        ball.transform.SetParent(null);
        while (ball.transform.position != target.transform.position + Vector3.up)
        {
            ball.transform.position = Vector3.MoveTowards(ball.transform.position, target.transform.position + Vector3.up,
                _speed * Time.deltaTime);
            yield return null;
        }
        target.TakeDamage(_damage, transform.root.gameObject, 0);
        Destroy(ball);
    }
}
