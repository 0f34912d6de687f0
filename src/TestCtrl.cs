/*
 * Declares TestCtrl, a memberless class deriving from Singleton<TestCtrl>.
 */
using ValroVo;

public class TestCtrl : Singleton<TestCtrl>
{
}
