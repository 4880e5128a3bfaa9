namespace SpaceInvaders
{
	/// <summary>
	/// 画像番号（App の画像リスト順）
	/// </summary>
	public enum imgNo
	{
		UFO,
		// インベーダー（上の段から、２コマずつ）
		INV1_1, INV1_2, INV2_1, INV2_2, INV3_1, INV3_2, INV4_1, INV4_2, INV5_1, INV5_2,
		BLOCK,  // トーチカ
		OWN,  // 自機
		OWN_BULLET,  // 自機の弾
		OWN_BULLET_B,  // 自機の弾の炸裂
		EXP,  // インベーダーの爆発
		OWN_EXP,  // 自機の爆発
		ENM_BULLET1, ENM_BULLET2,  // 敵弾
		ENM_BULLET_B  // 敵弾の炸裂
	}
}
