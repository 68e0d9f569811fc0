namespace GALVOVEL
{
    /// <summary>
    /// 내림차순으로 리스트를 읽어들일 시 한번에 읽어들일 수 있는 값만큼 읽어들이고 다음으로 읽어들일 값(FirstKey)을 생성합니다.
    /// </summary>
    public class FirstKey
    {
        internal string json;

        public FirstKey(string firstKey)
        {
            json = firstKey;
        }
    }
}
