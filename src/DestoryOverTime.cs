using UnityEngine;

public class DestoryOverTime : MonoBehaviour
{
    [SerializeField]
    float lifeTime = 1.5f;
    // Start is called before the first frame update
    void Start()
    {
        // Removes the whole GameObject lifeTime seconds after Start, not just this component.
        Destroy(this.gameObject, lifeTime);
    }

}
